// 类型二：A区（液面以下到_Rate，按uv.y占容器高度的比例）画_MiddleTex
Shader "Custom/fenmo_two"
{
    Properties
    {
        _MainTex ("MainTex", 2D) = "white" {}
        _MiddleTex ("MiddleTex", 2D) = "white" {}
        _Discard ("Discard", Float) = 0
        _Gaodu ("Gaodu", Float) = 0
        _R ("R", Float) = 0
        _Rate ("Rate", Float) = 0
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
            float _R;
            float _Rate;

            fixed4 frag (v2f i) : SV_Target
            {
                fixed4 c = Base(i);
                if (i.uv.y >= _Rate && i.uv.y <= _R) c = tex2D(_MiddleTex, i.uv);
                return c;
            }
            ENDCG
        }
    }
}
