/*
 * Builds a box container with three named textures and a surface object carrying FenMo, then
 * drives FenMo as the engine would: Start, Update, an optional level and blend type from the
 * arguments, and another Update. It prints the surface vertices' count and distinct heights, the
 * container material's shader and floats, and the name of the surface's _MainTex. The tests reuse
 * Scene.
 */
using System;
using System.Globalization;
using System.Linq;
using Fenmo;
using UnityEngine;

/// <summary>
/// 示例：代替Unity引擎搭建场景，调用Start和Update，再按参数设置水位和混合类型
/// </summary>
public static class Program
{
    /// <summary>
    /// 搭建场景：盒子容器（带三张纹理），和挂着FenMo的液面对象
    /// </summary>
    public static FenMo Scene()
    {
        //盒子：x、z在-0.5..0.5，y在0..1
        Vector3[] corners = new Vector3[8];
        for (int i = 0; i < 8; i++)
            corners[i] = new Vector3((i & 1) - 0.5f, (i >> 1) & 1, ((i >> 2) & 1) - 0.5f);
        int[] quads = { 0, 1, 5, 4, 2, 6, 7, 3, 0, 4, 6, 2, 1, 3, 7, 5, 0, 2, 3, 1, 4, 5, 7, 6 };
        Mesh box = new Mesh();
        box.vertices = corners;
        // Each face's four corners become its triangles 0,1,2 and 0,2,3, so the 24 quad entries
        // give 36 indices.
        box.triangles = Enumerable.Range(0, 6).SelectMany(f => new[] { 0, 1, 2, 0, 2, 3 }.Select(k => quads[f * 4 + k])).ToArray();

        GameObject rongqi = new GameObject("rongqi");
        rongqi.AddComponent<MeshFilter>().mesh = box;
        Material material = rongqi.AddComponent<MeshRenderer>().material;
        foreach (string tex in new[] { "_MainTex", "_MiddleTex", "_TopTex" })
            material.SetTexture(tex, new Texture { name = tex });

        FenMo fenmo = new GameObject("solid_plane").AddComponent<FenMo>();
        fenmo._rongqi = rongqi;
        fenmo.Rate = 0.25f;
        fenmo.Rates = 0.5f;
        return fenmo;
    }

    static void Main(string[] args)
    {
        FenMo fenmo = Scene();
        fenmo.gameObject.SendMessage("Start");
        fenmo.gameObject.SendMessage("Update");
        // Invariant culture, so a level such as 0.8 parses with a dot in any locale.
        if (args.Length > 0) fenmo.SetLevel(float.Parse(args[0], CultureInfo.InvariantCulture));
        // A name that is not a type1 member makes Enum.Parse throw.
        if (args.Length > 1) fenmo.SetBlendType(Enum.Parse<type1>(args[1]));
        fenmo.gameObject.SendMessage("Update");

        Vector3[] verts = fenmo.GetComponent<MeshFilter>().mesh.vertices;
        Material material = fenmo._rongqi.GetComponent<Renderer>().material;
        Console.WriteLine($"surface vertices: {verts.Length}, at y {string.Join(", ", verts.Select(v => v.y).Distinct())}");
        Console.WriteLine($"shader: {material.shader.name}");
        foreach (string name in new[] { "_Gaodu", "_Discard", "_R", "_Rate", "_Rates" })
            Console.WriteLine($"{name}: {material.GetFloat(name)}");
        Console.WriteLine($"surface _MainTex: {fenmo.GetComponent<Renderer>().material.GetTexture("_MainTex").name}");
    }
}
