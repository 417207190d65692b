// Pixels equal to _OldColor (to within half an 8-bit step) become _NewColor; the others stay.
Shader "Evritra/XR/ReplaceColor"
{
    Properties
    {
        _MainTex ("Texture", 2D) = "white" {}
        _OldColor ("Old Color", Color) = (0, 0, 0, 1)
        _NewColor ("New Color", Color) = (1, 1, 1, 1)
    }
    SubShader
    {
        Cull Off ZWrite Off ZTest Always
        Pass
        {
            CGPROGRAM
            #pragma vertex vert_img
            #pragma fragment frag
            #include "UnityCG.cginc"

            sampler2D _MainTex;
            fixed4 _OldColor;
            fixed4 _NewColor;

            fixed4 frag(v2f_img i) : SV_Target
            {
                fixed4 color = tex2D(_MainTex, i.uv);
                return all(abs(color - _OldColor) < 0.5 / 255) ? _NewColor : color;
            }
            ENDCG
        }
    }
}
