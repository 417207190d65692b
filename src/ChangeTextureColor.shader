// Adds _DeltaHue, _DeltaSaturation and _DeltaBrightness to each pixel in HSB, with the formulas of
// ColorExtensions: the hue wraps round, saturation and brightness are clamped to 0..1.
Shader "Evritra/XR/ChangeTextureColor"
{
    Properties
    {
        _MainTex ("Texture", 2D) = "white" {}
        _DeltaHue ("Delta Hue", Float) = 0
        _DeltaSaturation ("Delta Saturation", Float) = 0
        _DeltaBrightness ("Delta Brightness", Float) = 0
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
            float _DeltaHue;
            float _DeltaSaturation;
            float _DeltaBrightness;

            // ColorExtensions.ToHsb: hue, saturation and brightness, each in 0..1.
            float3 ToHsb(float3 c)
            {
                float maxValue = max(c.r, max(c.g, c.b));
                if (maxValue <= 0)
                {
                    return float3(0, 0, 0);
                }
                float minValue = min(c.r, min(c.g, c.b));
                float dif = maxValue - minValue;
                float hue = 0;
                if (maxValue > minValue)
                {
                    if (c.g == maxValue) hue = (c.b - c.r) / dif * 60 + 120;
                    else if (c.b == maxValue) hue = (c.r - c.g) / dif * 60 + 240;
                    else if (c.b > c.g) hue = (c.g - c.b) / dif * 60 + 360;
                    else hue = (c.g - c.b) / dif * 60;
                    if (hue < 0) hue += 360;
                }
                return float3(hue / 360, dif / maxValue, maxValue);
            }

            // ColorExtensions.ToColor: HSB back to RGB in 60 degree sectors.
            float3 ToRgb(float3 hsb)
            {
                float3 c = hsb.zzz;
                if (hsb.y != 0)
                {
                    float maxValue = hsb.z;
                    float delta = hsb.z * hsb.y;
                    float minValue = hsb.z - delta;
                    float hue = hsb.x * 360;
                    if (hue < 60) c = float3(maxValue, hue * delta / 60 + minValue, minValue);
                    else if (hue < 120) c = float3(-(hue - 120) * delta / 60 + minValue, maxValue, minValue);
                    else if (hue < 180) c = float3(minValue, maxValue, (hue - 120) * delta / 60 + minValue);
                    else if (hue < 240) c = float3(minValue, -(hue - 240) * delta / 60 + minValue, maxValue);
                    else if (hue < 300) c = float3((hue - 240) * delta / 60 + minValue, minValue, maxValue);
                    else c = float3(maxValue, minValue, -(hue - 360) * delta / 60 + minValue);
                }
                return saturate(c);
            }

            fixed4 frag(v2f_img i) : SV_Target
            {
                fixed4 color = tex2D(_MainTex, i.uv);
                float3 hsb = ToHsb(color.rgb);
                hsb.x = frac(hsb.x + _DeltaHue);
                hsb.y = saturate(hsb.y + _DeltaSaturation);
                hsb.z = saturate(hsb.z + _DeltaBrightness);
                return fixed4(ToRgb(hsb), color.a);
            }
            ENDCG
        }
    }
}
