// 类型三：A区画_MiddleTex，B区（液面以下到_Rates）画_TopTex，盖在A区上
Shader "Custom/fenmo_three"
{
    Properties
    {
        _MainTex ("MainTex", 2D) = "white" {}
        _MiddleTex ("MiddleTex", 2D) = "white" {}
        _TopTex ("TopTex", 2D) = "white" {}
        _Discard ("Discard", Float) = 0
        _Gaodu ("Gaodu", Float) = 0
        _R ("R", Float) = 0
        _Rate ("Rate", Float) = 0
        _Rates ("Rates", Float) = 0
    }
    SubShader
    {
        Pass
        {
            CGPROGRAM
            #pragma vertex vert
            #pragma fragment frag
            #include "FenMo.cginc"

            sampler2D _MiddleTex;
            sampler2D _TopTex;
            float _R;
            float _Rate;
            float _Rates;

            fixed4 frag (v2f i) : SV_Target
            {
                fixed4 c = Base(i);
                if (i.uv.y >= _Rate && i.uv.y <= _R) c = tex2D(_MiddleTex, i.uv);
                if (i.uv.y >= _Rates && i.uv.y <= _R) c = tex2D(_TopTex, i.uv);
                return c;
            }
            ENDCG
        }
    }
}
