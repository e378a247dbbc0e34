/*
 * Draws a fading spot-light cone as a mesh, in edit mode as well as in play mode. Start forces the
 * Light to the spot type, and Update rebuilds the one reused Mesh every frame, so changes to
 * angle, range or color show immediately.
 */
using UnityEngine;
 
 [ExecuteInEditMode]
 [RequireComponent(typeof(MeshFilter))]
 [RequireComponent(typeof(Light))]
 public class VolumtericLightMesh : MonoBehaviour
 {
 
     private MeshFilter filter;
     private Light _light;
     private Mesh _mesh;
     public float maxOpacity = .25f;
 
     void Start ()
     {
         filter = GetComponent<MeshFilter>();
         _light = GetComponent<Light>();
         if (_light.type != LightType.Spot)
         {
             _light.type = LightType.Spot;
         }
     }
 
     Mesh BuildMesh()
     {
         if (_mesh == null)
             _mesh = new Mesh();
         // Half-width of the far square: a 60° spot with range 10 gives tan(30°) × 10 ≈ 5.77.
         float dist = (Mathf.Tan(_light.spotAngle * Mathf.Deg2Rad * 0.5f)) * _light.range;
         _mesh.vertices = new Vector3[]
         {
             new Vector3(0, 0, 0),
             new Vector3(dist, dist,_light.range),
             new Vector3(-dist,dist, _light.range),
             new Vector3(-dist,-dist, _light.range),
             new Vector3(dist,-dist, _light.range),
         };
         // Apex alpha is the light's alpha times maxOpacity and the far corners are transparent,
         // so the cone fades with distance.
         _mesh.colors = new Color[]
         {
             new Color(_light.color.r, _light.color.g, _light.color.b, _light.color.a * maxOpacity),
             new Color(_light.color.r, _light.color.g, _light.color.b, _light.color.a * 0f),
             new Color(_light.color.r, _light.color.g, _light.color.b, _light.color.a * 0f),
             new Color(_light.color.r, _light.color.g, _light.color.b, _light.color.a * 0f),
             new Color(_light.color.r, _light.color.g, _light.color.b, _light.color.a * 0f)
         };
         // Four side triangles fan out from the apex; the far square is left open.
         _mesh.triangles = new int[]
         {
             0, 1, 2,
             0, 2, 3,
             0, 3, 4,
             0, 4, 1
         };
         return _mesh;
     }
 
     void Update()
     {
         _mesh = BuildMesh();
         filter.mesh = _mesh;
     }
 }
