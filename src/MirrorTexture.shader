// Flips the texture coordinates: _Horizontal mirrors left and right, _Vertical top and bottom.
Shader "Evritra/XR/MirrorTexture"
{
    Properties
    {
        _MainTex ("Texture", 2D) = "white" {}
        _Horizontal ("Horizontal", Float) = 0
        _Vertical ("Vertical", Float) = 0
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
            float _Horizontal;
            float _Vertical;

            fixed4 frag(v2f_img i) : SV_Target
            {
                float2 uv = i.uv;
                if (_Horizontal > 0.5) uv.x = 1 - uv.x;
                if (_Vertical > 0.5) uv.y = 1 - uv.y;
                return tex2D(_MainTex, uv);
            }
            ENDCG
        }
    }
}
