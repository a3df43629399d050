/*
 * Surrounds a followed transform with a cloud of small textured quads that drift against the local
 * player's velocity and wrap around inside a cube, giving a sense of moving through the
 * surrounding space. Awake builds one material per texture, one shared quad mesh and particleCount
 * child objects, but only when _transformToFollow is set. Start then fetches the local player's
 * movement and sets the wrap size. Each Update moves this object onto the followed transform,
 * turns every quad toward it, shifts each quad by the negated player velocity plus its own small
 * drift, and wraps any quad whose local coordinate leaves the cube back to the opposite side.
 */
using UnityEngine;

public class PlanktonSystem : MonoBehaviour
{
    [SerializeField]
    private Transform _transformToFollow;

    public int particleCount = 1;
    private Plankton[] _plankton;

    [SerializeField]
    private Shader _planktonShader;

    [SerializeField]
    private Material[] _planktonMaterials;

    [SerializeField]
    private Texture2D[] _planktonTextures;

    public float particleSize = 1.0f;
    private Prinelix.Movement _playerMovement;
    /// <summary>
    /// Edge length of the wrapping cube. Awake places plankton using the initial 30, while Start
    /// overwrites it with 15, so Update wraps at ±7.5 on each local axis.
    /// </summary>
    private float _diameter = 30;

    public Vector3 startSpeed = Vector3.zero;
    public float rotationSpeed = 1.0f;

    private Transform _transform;

    void Awake()
    {
        _transform = GetComponent<Transform>();

        // Plankton are only created when a target is assigned in the inspector.
        if (_transformToFollow)
        {
            CreatePlankton();
        }
    }

    void Start()
    {
        _playerMovement = Prinelix.PlayerRegistry.LocalPlayer.Movement;
        _diameter = (30.0f / 2.0f);
    }

    void CreatePlankton()
    {
        // The serialized material array is rebuilt here, with one material per texture made from
        // _planktonShader and carrying that texture as _MainTex, so textures and materials share
        // indices.
        _planktonMaterials = new Material[_planktonTextures.Length];
        for (var i = 0; i < _planktonMaterials.Length; i++)
        {
            _planktonMaterials[i] = new Material(_planktonShader);
            _planktonMaterials[i].SetTexture("_MainTex", _planktonTextures[i]);
        }

        // A single mesh is shared by every plankton object.
        var mesh = CreateMesh();
        _plankton = new Plankton[particleCount];
        for (var i = 0; i < particleCount; i++)
        {
            var plankton = new GameObject();
            plankton.layer = this.gameObject.layer;
            plankton.name = "[" + i + "]" + "Plankton";
            var renderer = plankton.AddComponent<MeshRenderer>();
            // Random.Range with int bounds excludes the upper bound, so each plankton gets a
            // material at an index from 0 to Length - 1.
            renderer.sharedMaterial = _planktonMaterials[Random.Range(0, _planktonMaterials.Length)];
            renderer.castShadows = false;
            renderer.receiveShadows = false;
            var meshFilter = plankton.AddComponent<MeshFilter>();
            meshFilter.mesh = mesh;

            _plankton[i] = new Plankton();
            _plankton[i].Transform = plankton.GetComponent<Transform>();
            // Parenting to this object keeps the cloud moving with the followed target, and the
            // wrap in Update works on these local positions.
            _plankton[i].Transform.parent = _transform;
            // Sets a world position within a sphere of radius _diameter / 2 around the world
            // origin, which is 15 units with the initial value of 30.
            _plankton[i].Transform.position = Random.insideUnitSphere * (_diameter / 2);
            // Per-plankton drift: a random direction of length 0.005, added to the translation
            // every frame.
            _plankton[i].Direction = Random.onUnitSphere * 0.005f + new Vector3(0.0f, 0.0f, 0.0f);
        }
    }

    Mesh CreateMesh()
    {
        // Create the vertices of a rectangle
        Vector3[] newVertices = new Vector3[4];
        // The quad runs from the origin to (particleSize, particleSize) in the XY plane, so its
        // pivot is a corner rather than the centre.
        newVertices[0] = new Vector3(0, 0, 0);
        newVertices[1] = new Vector3(particleSize, 0, 0);
        newVertices[2] = new Vector3(0, particleSize, 0);
        newVertices[3] = new Vector3(particleSize, particleSize, 0);

        // Create the mesh
        Mesh mesh = new Mesh();
        mesh.vertices = newVertices;
        mesh.uv = new Vector2[] {
            new Vector2 (0, 0),
            new Vector2 (1, 0),
            new Vector2(0, 1),
            new Vector2(1, 1)
        };

        // Two triangles, (0,2,1) and (2,3,1), cover the quad.
        int[] tri = new int[6];
        tri[0] = 0;
        tri[1] = 2;
        tri[2] = 1;
        tri[3] = 2;
        tri[4] = 3;
        tri[5] = 1;

        mesh.triangles = tri;

        Vector3[] normals = new Vector3[4];
        normals[0] = -Vector3.forward;
        normals[1] = -Vector3.forward;
        normals[2] = -Vector3.forward;
        normals[3] = -Vector3.forward;

        mesh.normals = normals;

        // Negating the -forward normals leaves every normal pointing at +forward.
        var normalsFlipped = mesh.normals;
        for (var planktonType = 0; planktonType < normalsFlipped.Length; planktonType++)
        {
            normalsFlipped[planktonType] = -normalsFlipped[planktonType];
        }
        mesh.normals = normalsFlipped;

        // Swapping the first two indices of each triangle reverses its winding, so (0,2,1) becomes
        // (2,0,1) and (2,3,1) becomes (3,2,1), changing which side of the quad is front-facing.
        for (var m = 0; m < mesh.subMeshCount; m++)
        {
            int[] tris = mesh.GetTriangles(m);
            for (int i = 0; i < tris.Length; i += 3)
            {
                int temp = tris[i + 0];
                tris[i + 0] = tris[i + 1];
                tris[i + 1] = temp;
            }
            mesh.SetTriangles(tris, m);
        }

        return mesh;
    }

    void Update()
    {
        _transform.position = _transformToFollow.position;
        Vector3 playerVelocity = _playerMovement.GetVelocity();
        // Example: with _diameter 15 the cube spans -7.5 to 7.5, and a local x of 7.6 exceeds 7.5
        // and becomes 7.6 - 15 = -7.4, reappearing on the far side.
        float halfDiameter = _diameter / 2;

        for (var i = 0; i < _plankton.Length; i++)
        {
            // Each quad is turned to face the followed transform every frame.
            _plankton[i].Transform.LookAt(_transformToFollow);

            // Moving by the negated player velocity in world space makes the cloud appear to
            // stream past as the player moves.
            _plankton[i].Transform.Translate(-playerVelocity + _plankton[i].Direction, Space.World);

            // Each axis is checked on its own, and at most one step of _diameter is applied per
            // axis per frame.
            if (_plankton[i].Transform.localPosition.x > halfDiameter)
            {
                _plankton[i].Transform.localPosition -= new Vector3(_diameter, 0.0f, 0.0f);
            }
            else if (_plankton[i].Transform.localPosition.x < -halfDiameter)
            {
                _plankton[i].Transform.localPosition += new Vector3(_diameter, 0.0f, 0.0f);
            }

            if (_plankton[i].Transform.localPosition.y > halfDiameter)
            {
                _plankton[i].Transform.localPosition -= new Vector3(0.0f, _diameter, 0.0f);
            }
            else if (_plankton[i].Transform.localPosition.y < -halfDiameter)
            {
                _plankton[i].Transform.localPosition += new Vector3(0.0f, _diameter, 0.0f);
            }

            if (_plankton[i].Transform.localPosition.z > halfDiameter)
            {
                _plankton[i].Transform.localPosition -= new Vector3(0.0f, 0.0f, _diameter);
            }
            else if (_plankton[i].Transform.localPosition.z < -halfDiameter)
            {
                _plankton[i].Transform.localPosition += new Vector3(0.0f, 0.0f, _diameter);
            }
        }
    }

    /// <summary>
    /// Per-particle state: the scene transform and its constant drift vector.
    /// </summary>
    private class Plankton
    {
        public Vector3 Position { get; set; }
        public Vector3 Direction { get; set; }
        public Transform Transform;
    }
}
