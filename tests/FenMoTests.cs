/*
 * Each test gets a fresh scene from Program.Scene, because xUnit constructs the class anew for
 * every test. The container is raised to y 2, and Start and Update are already sent. The tests
 * then check the surface mesh's height and extent, the container material's floats and shader, and
 * the surface texture after SetLevel, SetBlendType and container moves. Height(0.5) works out to
 * -0.001 + 1.001 × 0.5 = 0.4995.
 */
using System.Linq;
using Fenmo;
using UnityEngine;
using Xunit;

/// <summary>
/// FenMo的测试：搭建示例的场景，像引擎一样发送Start和Update
/// </summary>
public class FenMoTests
{
    readonly FenMo fenmo = Program.Scene();
    Material Rongqi => fenmo._rongqi.GetComponent<Renderer>().material;
    Vector3[] Surface => fenmo.GetComponent<MeshFilter>().mesh.vertices;
    /// 盒子y在0..1，_min多减千分之一的误差
    static float Height(float level) => Mathf.Lerp(-0.001f, 1, level);

    public FenMoTests()
    {
        // The container is moved before Start, so the first test expects _Discard to equal its y
        // of 2.
        fenmo._rongqi.transform.position = new Vector3(0, 2, 0);
        fenmo.gameObject.SendMessage("Start");
        fenmo.gameObject.SendMessage("Update");
    }

    [Fact]
    public void Start_CutsTheContainerAtHalfLevel()
    {
        Assert.All(Surface, v => Assert.Equal(Height(0.5f), v.y, 5));
        Assert.Equal((-0.5f, 0.5f, -0.5f, 0.5f), (Surface.Min(v => v.x), Surface.Max(v => v.x), Surface.Min(v => v.z), Surface.Max(v => v.z)));
        Assert.Equal((0f, 0f), (Surface.Last().x, Surface.Last().z));
        Assert.Equal(Height(0.5f), Rongqi.GetFloat("_Gaodu"), 5);
        Assert.Equal(2, Rongqi.GetFloat("_Discard"));
        //只初始化一次
        fenmo.gaodu = 0.3f;
        fenmo.Init();
        // Only the 0.3 that survives the second Init call shows that Init did nothing the second
        // time.
        Assert.Equal(0.3f, fenmo.gaodu);
    }

    [Fact]
    public void SetLevel_MovesTheSurfaceAndTheShaderValues()
    {
        fenmo.BlendType = type1.three;
        fenmo.SetLevel(0.8f);
        Assert.All(Surface, v => Assert.Equal(Height(0.8f), v.y, 5));
        // With Rate 0.25 and Rates 0.5 from Scene, level 0.8 expects _R 0.8, _Rate 0.6 and _Rates
        // 0.4.
        Assert.Equal((0.8f, 0.8f * (1 - fenmo.Rate), 0.8f * (1 - fenmo.Rates)), (Rongqi.GetFloat("_R"), Rongqi.GetFloat("_Rate"), Rongqi.GetFloat("_Rates")));
        Assert.Equal(Height(0.8f), fenmo._gaodu3, 4);
        fenmo._rongqi.transform.position = new Vector3(1, 5, 0);
        fenmo.gameObject.SendMessage("Update");
        // The test expects _gaodu3 to stay at Height(0.8) = 0.7998 after the container moves to y
        // 5.
        Assert.Equal(Height(0.8f), fenmo._gaodu3, 4);
        fenmo.SetLevel(1.5f);
        // For a level above 1, _Gaodu is expected to stop at 1, the top of the box.
        Assert.Equal(1, Rongqi.GetFloat("_Gaodu"));
    }

    [Theory]
    [InlineData(type1.two, "Custom/fenmo_two", "_MiddleTex")]
    [InlineData(type1.three, "Custom/fenmo_three", "_TopTex")]
    public void SetBlendType_SwitchesShaderAndSurfaceTexture(type1 type, string shader, string texture)
    {
        fenmo.SetBlendType(type);
        Assert.Equal(shader, Rongqi.shader.name);
        // Assert.Same requires the very texture object from the container's matching slot, not
        // just one with an equal name.
        Assert.Same(Rongqi.GetTexture(texture), fenmo.GetComponent<Renderer>().material.GetTexture("_MainTex"));
    }

    [Fact]
    public void Update_FollowsTheMovedContainer()
    {
        fenmo._rongqi.transform.position = new Vector3(0, 3, 0);
        fenmo.gameObject.SendMessage("Update");
        Assert.Equal(3, Rongqi.GetFloat("_Discard"));
    }

    [Fact]
    public void TwoShader_IsUsedInsteadOfShaderFind()
    {
        FenMo.TwoShader = Shader.Find("dll/fenmo_two");
        try
        {
            fenmo.SetBlendType(type1.two);
            Assert.Same(FenMo.TwoShader, Rongqi.shader);
        }
        finally
        {
            // TwoShader is static and shared by every test, so it is reset here and the other
            // tests keep getting their shaders from Shader.Find.
            FenMo.TwoShader = null;
        }
    }
}
