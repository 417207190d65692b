/*
 * Holds an error code, which is -100 until set, and a message, and prints both as a brace-wrapped
 * block with the message under "Status".
 */
namespace Evritra.XR.Core
{
  public class ErrorResponse
  {
    public int ErrorCode { get; set; } = -100;
    public string ErrorMessage { get; set; }

    public override string ToString()
    {
      return string.Format("{{\nErrorCode: {0}\nStatus: {1}\n}}\n", ErrorCode, ErrorMessage);
    }
  }

}
