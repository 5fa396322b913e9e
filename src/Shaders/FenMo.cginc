// 三个粉末shader共用的部分：顶点着色，液面以上裁掉
#include "UnityCG.cginc"

sampler2D _MainTex;
float _Discard;
float _Gaodu;

struct v2f
{
    float4 pos : SV_POSITION;
    float2 uv : TEXCOORD0;
    float worldY : TEXCOORD1;
};

v2f vert (appdata_base v)
{
    v2f o;
    o.pos = UnityObjectToClipPos(v.vertex);
    o.uv = v.texcoord.xy;
    o.worldY = mul(unity_ObjectToWorld, v.vertex).y;
    return o;
}

// 液面在世界y = _Discard + _Gaodu，以上的不画；其余画_MainTex
fixed4 Base (v2f i)
{
    clip(_Discard + _Gaodu - i.worldY);
    return tex2D(_MainTex, i.uv);
}
