/*
 * Requests an Android runtime permission and polls until it is granted or a time limit passes. Any
 * other platform reports success at once without asking.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Android;

namespace Evritra.XR.Core
{
    public class PermissionHelper : MonoBehaviour
    {
        /// <summary>
        /// Get android runtime permission.
        /// </summary>
        /// <param name="permission"></param>
        /// <returns></returns>
        public static async Task<bool> GetPermission(string permission, float timeOut = 60.0f)
        {
            if (Application.platform == RuntimePlatform.Android) {
                // An already granted permission returns at once and shows no system prompt.
                if (Permission.HasUserAuthorizedPermission(permission)) {
                    return true;
                }
                Permission.RequestUserPermission(permission);
                
                float requestDuration = 0f;
                // Each pass adds Time.deltaTime, so timeOut counts scaled game seconds. With the
                // default of 60, a request that is never granted ends after about 60 seconds of
                // frames and returns the final check.
                while (!Permission.HasUserAuthorizedPermission(permission) && requestDuration < timeOut)
                {
                    requestDuration += Time.deltaTime;
                    await Task.Delay(Timing.NextFrame);
                }
                return Permission.HasUserAuthorizedPermission(permission);
            } 
            else {
                return true;
            }
        }
    }
}
