/*
 * Draws a flat cross-section of a container mesh at an adjustable fill level and drives the
 * container's shader with matching values. Start calls Init once, which caches the container's
 * local vertices and triangles, finds their vertical bounds and creates an empty mesh on this
 * object. Each Update that sees a change, and each SetLevel or SetBlendType call, runs
 * CaculteTypeAndMove: it maps the 0–1 level gaodu to a local height, picks the shader and texture
 * for BlendType, and pushes floats to the container material. When the container moved, rotated or
 * the level changed, it also rebuilds the slice, which BuildMesh makes by cutting every container
 * edge with a horizontal plane and fanning the hits around a centre vertex.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Fenmo
{
    /// <summary>
    /// 溶质类型
    /// </summary>
    public enum type1
    {
        /// <summary>
        /// ChangeType maps each value to a container shader and to the container texture copied
        /// onto this object; CaculteTypeAndMove sends more shader floats as the value rises (one:
        /// two floats, two: four, three: five).
        /// </summary>
        one,
        two,
        three
    }

    public class FenMo : MonoBehaviour
    {
        #region 接口设计
        /// <summary>
        /// 混合类型
        /// </summary>
        public type1 BlendType;
        /// <summary>
        /// 液面高度
        /// </summary>
        [Range(0, 1)]
        public float gaodu;
        /// <summary>
        /// 溶液影响区半径A
        /// </summary>
        [Range(0, 1)]
        public float Rate;
        /// <summary>
        /// 颜料影响区半径B
        /// </summary>
        [Range(0, 1)]
        public float Rates;
        #endregion
        #region DLL资源
        /// <summary>
        /// 有DLL资源则调用DLL，否则调用默认shader资源
        /// </summary>
        public static Shader SimpleShader { get; set; }
        /// <summary>
        /// 有DLL资源则调用DLL，否则调用默认shader资源
        /// </summary>
        public static Shader TwoShader { get; set; }
        /// <summary>
        /// 有DLL资源则调用DLL，否则调用默认shader资源
        /// </summary>
        public static Shader ThreeShader { get; set; }
        #endregion
        /// <summary>
        /// Placeholder bounds; CaculteMax_Min replaces both with the container mesh's local y range
        /// during initialisation.
        /// </summary>
        private float _max = 0.07f;
        private float _min = -0.07f;
        /// <summary>
        /// Fill height in the container's local space, from Lerp(_min, _max, gaodu) in
        /// ConvertGaodu; BuildMesh places the slicing plane and fan centre here.
        /// </summary>
        private float _gaodu = 0;
        private float _Rate = 0;
        private float _Rates = 0;
        private float _Scale = 1;
        /// <summary>
        /// Cut points for the current slice, with the fan centre appended last; rebuilt from
        /// scratch by CaculateVert on every BuildMesh.
        /// </summary>
        private List<Vector3> verts = new List<Vector3>();
        private List<int> triangles = new List<int>();
        /// <summary>
        /// 容器
        /// </summary>
        public GameObject _rongqi;
        /// <summary>
        /// 需要移动的对象的容器
        /// </summary>
        public GameObject _Parent;
        /// <summary>
        /// The generated slice mesh on this object, distinct from mesh below, which belongs to the
        /// container.
        /// </summary>
        private Mesh _mesh;
        private Mesh mesh;
        private Material material;
        private Material material2;
        /// <summary>
        /// Starts at -1, which gaodu never equals, so the first CaculteTypeAndMove always rebuilds
        /// the slice.
        /// </summary>
        private float _lastGaodu = -1;
        private Plane mid_Plane;
        private Vector2[] uvs;
        private Vector3 pre_posit;
        private Vector3 shijie;
        private Quaternion Pre_Rotation;
        /// <summary>
        /// Local-space copies of the container's triangles and vertices taken once at Init, so
        /// later container mesh edits are not seen.
        /// </summary>
        private int[] _meshTriangles;
        private Vector3[] _meshVertices;
        void Start()
        {
            // Init is guarded, so an earlier external Init call makes this a no-op.
            Init();
        }
        private bool _bInit = false;

        /// <summary>
        /// 初始化实现
        /// </summary>
        void InitImpl()
        {
            // Any inspector value is overwritten here; callers change the level afterwards through
            // SetLevel.
            gaodu = 0.5f;
            // 打开开关
            Begin = true;
            //在该对象上面添加mesh
            InitMesh();
            // Must run before CaculteMax_Min, which reads the vertex array cached here.
            InitContainerMesh();
            //算出container的最大最小值
            CaculteMax_Min();

            // With gaodu 0.5 and Rate 0.2, CaculteRevert(0, 0.5, 0.2) = 0.5*0.8 = 0.4, so a larger
            // Rate gives a smaller _Rate.
            _Rate = CaculteRevert(0, gaodu, Rate);
            _Rates = CaculteRevert(0, gaodu, Rates);

            // Renderer.material gives each renderer its own material instance, so shader changes
            // here affect only this container.
            material = _rongqi.GetComponent<Renderer>().material;
            material2 = this.GetComponent<Renderer>().material;

            // The Plane constructor normalises the normal to straight up through the container's
            // bottom; BuildMesh replaces this plane before slicing.
            mid_Plane = new Plane(new Vector3(0, _max - _min, 0), new Vector3(0, _min, 0));

            //记录位置
            pre_posit = _rongqi.transform.position;
            //记录旋转
            Pre_Rotation = _rongqi.transform.rotation;

            //构建该对象上面的mesh
            BuildMesh();
        }
        /// <summary>
        /// 初始化函数
        /// </summary>
        public void Init()
        {
            // Makes initialisation idempotent, since both Start and outside callers may invoke
            // Init.
            if (_bInit == false)
            {
                _bInit = true;
                InitImpl();
            }
        }
        /// <summary>
        /// 设置混合类型
        /// </summary>
        /// <param name="blendType"></param>
        public void SetBlendType(type1 blendType)
        {
            // Requires Init to have run, because ChangeType writes to the cached materials.
            BlendType = blendType;
            ChangeType();
            CaculteTypeAndMove();
        }
        /// <summary>
        /// 设置水位
        /// </summary>
        /// <param name="level"></param>
        public void SetLevel(float level)
        {
            // Values outside 0–1 are clamped later by CaculteRevert and Mathf.Lerp.
            gaodu = level;
            CaculteTypeAndMove();
        }

        /// <summary>
        /// World-space fill height produced by ConvertGaodu.
        /// </summary>
        private float _gaodu2 = 0;
        /// <summary>
        /// 当前液面蒙皮的高度
        /// </summary>
		public float _gaodu3 = 0;
        private float _max2 = 0;
        private float _min2 = 0;
        /// <summary>
        /// 将gaodu转化为真实高度_gaodu
        /// </summary>
        void ConvertGaodu()
        {
            // Transforms the local top and bottom of the container to world space so the level can
            // be interpolated in world units.
            _max2 = _rongqi.transform.localToWorldMatrix.MultiplyPoint(new Vector3(0, _max, 0)).y;
            _min2 = _rongqi.transform.localToWorldMatrix.MultiplyPoint(new Vector3(0, _min, 0)).y;
            // Arguments are swapped relative to the parameter names, so this yields _min2 at gaodu
            // 0 and _max2 at gaodu 1.
            _gaodu2 = CaculteRevert(_max2, _min2, gaodu);
            // Maps the world-space level back into the container's local space and keeps its y.
            _gaodu3 = _rongqi.transform.InverseTransformPoint(new Vector3(0, _gaodu2, _gaodu3)).y;
            // Example: _min -0.07, _max 0.07, gaodu 0.25 gives _gaodu = -0.035.
            _gaodu = Mathf.Lerp(_min, _max, gaodu);
        }
        /// <summary>
        /// 交换类型
        /// </summary>
        void ChangeType()
        {
            // Each branch swaps the container shader, taking a statically assigned shader when
            // present and otherwise looking it up by name, then copies one container texture onto
            // this object's _MainTex.
            if (BlendType == type1.one)
            {
                material.shader = SimpleShader != null ? SimpleShader : Shader.Find("Custom/fenmo_simple");
                Texture Tex = material.GetTexture("_MainTex");
                material2.SetTexture("_MainTex", Tex);
            }
            else if (BlendType == type1.two)
            {
                material.shader = TwoShader != null ? TwoShader : Shader.Find("Custom/fenmo_two");
                Texture Tex = material.GetTexture("_MiddleTex");
                material2.SetTexture("_MainTex", Tex);
            }
            else if (BlendType == type1.three)
            {
                material.shader = ThreeShader != null ? ThreeShader : Shader.Find("Custom/fenmo_three");
                Texture Tex = material.GetTexture("_TopTex");
                material2.SetTexture("_MainTex", Tex);
            }
        }
        /// <summary>
        /// 计算类型并且move
        /// </summary>
        void CaculteTypeAndMove()
        {
            // Must come first so _gaodu matches gaodu before it is sent as _Gaodu and used by
            // BuildMesh.
            ConvertGaodu();
            //计算类型
            ChangeType();
            //计算shader参数
            shijie = _rongqi.transform.position;
            // Recomputed here because the level may have changed since Init.
            _Rate = CaculteRevert(0, gaodu, Rate);
            _Rates = CaculteRevert(0, gaodu, Rates);
            if (BlendType == type1.one)
            {
                // _Discard receives the container's world y position; _R receives the raw 0–1
                // level.
                material.SetFloat("_Discard", shijie.y);
                material.SetFloat("_Gaodu", _gaodu);
            }
            else if (BlendType == type1.two)
            {
                material.SetFloat("_Discard", shijie.y);
                material.SetFloat("_Gaodu", _gaodu);
                material.SetFloat("_R", gaodu);
                material.SetFloat("_Rate", _Rate);
            }
            else if (BlendType == type1.three)
            {
                material.SetFloat("_Discard", shijie.y);
                material.SetFloat("_Gaodu", _gaodu);
                material.SetFloat("_R", gaodu);
                material.SetFloat("_Rate", _Rate);
                material.SetFloat("_Rates", _Rates);
            }
            //重建mesh
            if ((Pre_Rotation != _rongqi.transform.rotation || pre_posit != _rongqi.transform.position) || _lastGaodu != gaodu)
            {
                // Runs before the tracked transform and level are refreshed, because BuildMesh
                // tests the same differences to decide whether to reset the plane.
                BuildMesh();
                Pre_Rotation = _rongqi.transform.rotation;
                pre_posit = _rongqi.transform.position;
                _lastGaodu = gaodu;
            }
        }
        /// <summary>
        /// 初始化容器mesh
        /// </summary>
        void InitContainerMesh()
        {
            MeshFilter _Filter = _rongqi.GetComponent<MeshFilter>();
            // Only logs; the following line still reads the filter.
            if (_Filter == null) Debug.LogError("未设定Mesh对象");
            // MeshFilter.mesh returns a per-object instance of the container mesh.
            mesh = _Filter.mesh;
            // With no mesh the cached arrays stay null, and later slicing cannot proceed.
            if (mesh == null) return;
            _meshTriangles = mesh.triangles;
            _meshVertices = mesh.vertices;
        }
        /// <summary>
        /// 初始化solid_plane的mesh
        /// </summary>
        void InitMesh()
        {
            // 添加MeshFilter
            MeshFilter _Filter = gameObject.GetComponent<MeshFilter>();
            // Reuses existing components so repeated setups do not stack duplicates.
            if (_Filter == null)
            {
                _Filter = gameObject.AddComponent<MeshFilter>();
            }

            //添加MeshRenderer
            MeshRenderer _MeshRenderer = gameObject.GetComponent<MeshRenderer>();
            if (_MeshRenderer == null)
            {
                _MeshRenderer = gameObject.AddComponent<MeshRenderer>();
            }

            //给solid_plane一个空的mesh
            _mesh = new Mesh();
            _mesh.name = "solid_plane";
            _Filter.mesh = _mesh;
        }
        /// <summary>
        /// 计算相交点（添加顶点）
        /// </summary>
        void CaculateVert()
        {
            // Both lists are refilled from scratch for each slice.
            hits.Clear();
            verts.Clear();
            Vector3[] vert = new Vector3[3];
            // Walks every triangle and each of its three edges, closing the loop from the third
            // vertex back to the first.
            for (int i = 0; i < _meshTriangles.Length; i += 3)
            {
                int a = _meshTriangles[i];
                int b = _meshTriangles[i + 1];
                int c = _meshTriangles[i + 2];
                vert[0] = _meshVertices[a];
                vert[1] = _meshVertices[b];
                vert[2] = _meshVertices[c];
                for (int iter = 0; iter < 3; iter++)
                {
                    Vector3 start;
                    Vector3 end;
                    //最后一个
                    if (iter == 2)
                    {
                        start = vert[iter];
                        end = vert[0];
                    }
                    else
                    {
                        start = vert[iter];
                        end = vert[iter + 1];
                    }
                    Vector3 dir = end - start;
                    Ray ray = new Ray(start, dir.normalized);
                    // Plane.Raycast reports true only when the plane lies ahead of start along the
                    // edge direction; parallel edges give no hit.
                    if (mid_Plane.Raycast(ray, out float dist))
                    {
                        Vector3 pos = ray.GetPoint(dist);
                        //限定点的范围
                        if (CheckPoint(start, end, pos))
                        {
                            // An edge shared by two triangles is tested once per triangle, so its
                            // cut point can appear twice.
                            hits.Add(pos);
                            verts.Add(pos);
                        }
                    }
                }
            }
            // The centre vertex is appended only when the plane cut something, leaving an empty
            // mesh otherwise.
            if (verts.Count > 0)
            {
                verts.Add(new Vector3(0, _gaodu, 0));
            }
        }

        /// <summary>
        /// 取X轴最大值
        /// </summary>
        /// <returns></returns>
        private float FindMaxValueX()
        {
            // Largest world-space x distance from any vertex to the last one, which is the fan
            // centre after BuildMesh.
            float MaxValue_X = 0;
            Vector3[] vertices = _mesh.vertices;
            Matrix4x4 mat = this.transform.localToWorldMatrix;
            for (int i = 0; i < vertices.Length; i++)
            {
                Vector3 v0 = mat.MultiplyPoint(vertices[i]);
                Vector3 v1 = mat.MultiplyPoint(vertices[vertices.Length - 1]);
                if (Mathf.Abs(v0.x - v1.x) > MaxValue_X)
                {
                    MaxValue_X = Mathf.Abs(v0.x - v1.x);
                }
            }
            return MaxValue_X;
        }

        /// <summary>
        /// 取Z轴的最大值
        /// </summary>
        /// <returns></returns>
        private float FindMaxValueZ()
        {
            // Same measure as FindMaxValueX, on the z axis.
            float MaxValue_Z = 0;
            Vector3[] vertices = _mesh.vertices;
            Matrix4x4 mat = this.transform.localToWorldMatrix;
            for (int i = 0; i < vertices.Length; i++)
            {
                Vector3 v0 = mat.MultiplyPoint(vertices[i]);
                Vector3 v1 = mat.MultiplyPoint(vertices[vertices.Length - 1]);
                if (Mathf.Abs(v0.z - v1.z) > MaxValue_Z)
                {
                    MaxValue_Z = Mathf.Abs(v0.z - v1.z);
                }
            }
            return MaxValue_Z;
        }

        /// <summary>
        /// 取XZ轴的最大值，为了提升效率
        /// </summary>
        /// <param name="MaxValue_X"></param>
        /// <param name="MaxValue_Z"></param>
        private void FindMaxValueXZ(out float MaxValue_X, out float MaxValue_Z)
        {
            // Single pass over local-space vertices giving both half-extents around the last
            // vertex, the fan centre.
            MaxValue_Z = 0;
            MaxValue_X = 0;
            Vector3[] vertices = _mesh.vertices;
            Vector3 v1 = vertices[vertices.Length - 1];
            foreach (Vector3 v in vertices)
            {
                if (Mathf.Abs(v.z - v1.z) > MaxValue_Z)
                {
                    MaxValue_Z = Mathf.Abs(v.z - v1.z);
                }
                if (Mathf.Abs(v.x - v1.x) > MaxValue_X)
                {
                    MaxValue_X = Mathf.Abs(v.x - v1.x);
                }
            }
        }

        /// <summary>
        /// 构建uv坐标
        /// </summary>
        /// <param name="vertcount"></param>
        void UpdateUVs(int vertcount)
        {
            // With no vertices, no UVs are assigned.
            if (vertcount > 0)
            {
                uvs = new Vector2[vertcount];
                FindMaxValueXZ(out float MaxValue_X, out float MaxValue_Z);
                Vector3[] vertices = _mesh.vertices;
                Vector3 last = vertices[vertices.Length - 1];
                for (int i = 0; i < vertcount; i++)
                {
                    Vector3 v1 = vertices[i];
                    // Example: a vertex 0.03 from the centre in x with MaxValue_X 0.06 gives
                    // 0.03/0.12 + 0.5 = 0.75, so coordinates fall in 0–1.
                    float uv_x = (v1.x - last.x) / (2 * MaxValue_X);
                    float uv_y = (v1.z - last.z) / (2 * MaxValue_Z);
                    uvs[i] = new Vector2(uv_x + 0.5f, uv_y + 0.5f);
                }
                // Pins the fan centre to the middle of the texture.
                uvs[vertcount - 1] = new Vector2(0.5f, 0.5f);
                _mesh.uv = uvs;
            }
        }
        /// <summary>
        /// 检查点
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        bool CheckPoint(Vector3 start, Vector3 end, Vector3 point)
        {
            // Axis-aligned bounding-box test; for a point already on the edge's line this means it
            // lies on the segment.
            return Mathf.Min(start.x, end.x) <= point.x && point.x <= Mathf.Max(start.x, end.x) && Mathf.Min(start.y, end.y) <= point.y && point.y <= Mathf.Max(start.y, end.y) && Mathf.Min(start.z, end.z) <= point.z && point.z <= Mathf.Max(start.z, end.z);
        }
        /// <summary>
        /// 设置三角形信息
        /// </summary>
        void SetTriangles()
        {
            triangles.Clear();
            // Fans consecutive cut points around the centre, adding each triangle in both windings
            // so the slice is visible from above and below.
            for (int i = 0; i < verts.Count - 1; i++)
            {
                triangles.Add(i);
                triangles.Add(i + 1);
                triangles.Add(verts.Count - 1);
                triangles.Add(i);
                triangles.Add(verts.Count - 1);
                triangles.Add(i + 1);
            }
            // Assigned after the vertex array in BuildMesh, so every index refers to an existing
            // vertex.
            _mesh.triangles = triangles.ToArray();
        }
        /// <summary>
        /// 构建mesh
        /// </summary>
        void BuildMesh()
        {
            //如果容器的位置和旋转发生变化则重新计算平面
            if (!object.Equals(pre_posit, _rongqi.transform.position) || (_lastGaodu != gaodu) || Pre_Rotation != _rongqi.transform.rotation)
            {
                //计算平面基点和法向量
                Vector3 normal = new Vector3(0, 1, 0);
                // The plane is tested against the container's local vertices, so normal and point
                // are local too, and the cut points become this object's vertices unchanged.
                Vector3 point = new Vector3(0, _gaodu, 0);
                mid_Plane.SetNormalAndPosition(normal, point);
                pre_posit = this.transform.position;
            }
            // Clearing first avoids index checks against the previous vertex count when new arrays
            // are assigned.
            _mesh.Clear();
            //生成顶点
            CaculateVert();
            //生成三角形
            _mesh.vertices = verts.ToArray();
            // Triangles depend on verts, so this must follow the vertex assignment.
            SetTriangles();
            //生成uv坐标
            UpdateUVs(_mesh.vertices.Length);
            //重计算法向量
            _mesh.RecalculateNormals();
        }

        /// <summary>
        /// 线性插值
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="x"></param>
        /// <returns></returns>
        static float CaculteRevert(float min, float max, float x)
        {
            // Clamps x to 0–1, then returns max at 0 and min at 1; example min 2, max 10, x 0.25
            // gives 10*0.75 + 2*0.25 = 8.
            x = x < 0 ? 0 : x;
            x = x > 1 ? 1 : x;
            return max * (1 - x) + min * x;
        }
        /// <summary>
        /// 计算y坐标最大值最小值
        /// </summary>
        void CaculteMax_Min()
        {
            // Local y extent of the container mesh; gaodu 0 and 1 map onto these bounds.
            _max = _meshVertices[0].y;
            _min = _meshVertices[0].y;
            for (int i = 0; i < _meshVertices.Length; i++)
            {
                if (_meshVertices[i].y > _max)
                {
                    _max = _meshVertices[i].y;
                }
                if (_meshVertices[i].y < _min)
                {
                    _min = _meshVertices[i].y;
                }
            }
            //误差控制
           _min -=  (_max - _min) * 0.001f;
        }
        /// <summary>
        /// 开关
        /// </summary>
        public bool Begin;
        /// <summary>
        /// Filled alongside verts in CaculateVert.
        /// </summary>
        private List<Vector3> hits = new List<Vector3>();
        void OnDrawGizmos()
        {

        }

        /// <summary>
        /// Begin is true after Init, so the first frame always applies shader settings; afterwards
        /// work happens only when the container moves or rotates or gaodu changes.
        /// </summary>
        void Update()
        {

            // 是启动，或者移动旋转了
            if (Begin || (Pre_Rotation != _rongqi.transform.rotation || pre_posit != _rongqi.transform.position) || _lastGaodu != gaodu)
            {
                // Also rebuilds the slice on the first frame, because _lastGaodu is still -1.
                CaculteTypeAndMove();
                _lastGaodu = gaodu;
                // Clearing Begin limits the forced refresh to one frame.
                Begin = false;

            }
        }
    }
}
