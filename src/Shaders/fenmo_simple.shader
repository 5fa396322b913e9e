// 类型一：只画_MainTex
Shader "Custom/fenmo_simple"
{
    Properties
    {
        _MainTex ("MainTex", 2D) = "white" {}
        _Discard ("Discard", Float) = 0
        _Gaodu ("Gaodu", Float) = 0
    }
    SubShader
    {
        Pass
        {
            CGPROGRAM
            #pragma vertex vert
            #pragma fragment frag
            #include "FenMo.cginc"

            fixed4 frag (v2f i) : SV_Target
            {
                return Base(i);
            }
            ENDCG
        }
    }
}
