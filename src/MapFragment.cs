/*
 * Holds a map piece's spline, difficulty, speeds and entrance and exit lengths. Awake caches the
 * Spline and turns off shadow casting on its path and edge renderers.
 */
using UnityEngine;
using Assets.MeshExt;

public class MapFragment : MonoBehaviour
{
    private Spline spline;
    public Spline Spline
    {
        get
        {
            // The this check stops GetComponent from being called once the component is destroyed.
            if (spline == null && this)
                spline = GetComponent<Spline>();

            return spline;
        }
    }
    public FragmentDifficulty Difficulty { get; set; }
    public float StartSpeed { get; set; }
    public float EndSpeed { get; set; }

    static PoolingSystem<GameObject> Walls;

    private void Awake()
    {
        spline = GetComponent<Spline>();
        Spline.path_renderer.castShadows = false;
        Spline.pathEdge_renderer.castShadows = false;
    }

    public float lengthOfEntrance;
    public float lengthOfExit;
}
