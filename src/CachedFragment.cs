/*
 * Streams a map piece's decorations in and out around the camera. Four parallel lists give each
 * entry's prefab and its local position, rotation and scale. Update pops pooled instances under a
 * hidden child root as entries enter a z window around the camera, and pushes them back once they
 * fall behind it. The piece is registered with TeleportManager on creation and re-creation, and on
 * recycling it is parked under a shared RecycleBin and unregistered. Re-creation and Reload reset
 * the streaming cursors.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof (MapFragment), typeof (Spline))]
[ExecuteInEditMode]
public sealed class CachedFragment : Teleporter, IMapFragment {
  public enum States {
    StandBy, Active, Deactive
  }

  public List<GameObject> Prefabs = new List<GameObject>();
  public List<Vector3> posList;
  public List<Quaternion> rotList;
  public List<Vector3> scaleList;

  /// <summary>
  /// firstVisible is the last index spawned (-1 means none) and lastVisible is the first index not
  /// yet recycled. Both only move forward until OnRecreated or Reload resets them.
  /// </summary>
  private int firstVisible = -1;
  private int lastVisible = 0;
  GameObject instantiatedRoot;
  static Transform recycleBin;
  MapFragment mapFragment;


  public static float visibilityMinZ = -200f;
  public static float visibilityMaxZ = 600f;

  #region public fileds
  public List<GameObject> Instances { get; private set; }

  public bool IsActive { get; private set; }

  public States State { get; private set; }

  /// <summary>
  /// If the cached reference is lost, any existing InstanceRoot child and all its children are
  /// destroyed before a new root is built, so only one root remains.
  /// </summary>
  public GameObject InstantiatedRoot {
    get {
      if (!instantiatedRoot) {
        var oldInstanceRoot = GetComponentInChildren<InstanceRoot>();
        if (oldInstanceRoot) {
          while (oldInstanceRoot.transform.childCount > 0) {
            DestroyImmediate(oldInstanceRoot.transform.GetChild(0).gameObject);
          }
          DestroyImmediate(oldInstanceRoot.gameObject);
        }

        instantiatedRoot = new GameObject("Instance Root");
        // The root is kept out of saved scenes and cannot be edited, so spawned decorations never
        // persist.
        instantiatedRoot.hideFlags = HideFlags.DontSave | HideFlags.NotEditable;
        instantiatedRoot.transform.parent = transform;
        instantiatedRoot.transform.localPosition = Vector3.zero;

        instantiatedRoot.AddComponent<InstanceRoot>();
      }

      return instantiatedRoot;
    }
  }
  MapFragment MapFragment {
    get {
      if (!mapFragment) {
        mapFragment = GetComponent<MapFragment>();
      }

      return mapFragment;
    }
  }

  public IState CreatedBy { get; set; }
  public float LengthOfExit {
    get {
      return MapFragment.lengthOfExit;
    }
  }
  public float LengthOfEntrance {
    get {
      return MapFragment.lengthOfEntrance;
    }
  }
  public float SplineLength {
    get {
      return  MapFragment.Spline.length;
    }
  }
  public int UniqueID { get; set; }
  public bool DestroyOnRecycle { get; set; }
  #endregion

  public void OnActivated() {
    IsActive = true;
    State = States.Active;
  }

  public void OnDeactivated() {
    IsActive = false;
    State = States.Deactive;
  }

  void Awake() {
    Instances = new List<GameObject>(Prefabs.Count);
    State = States.StandBy;
  }

  void Update() {
    // Content comes in only once the piece stands in its final place.
    if (MapGenerator.Instance && MapGenerator.Instance.IsWaiting(MapFragment)) return;
    if (Cam.Instance && Cam.Instance.Camera) {
      // The window moves with the camera: with the camera at z 1000 it spans 800 to 1600, and an
      // entry at local z 150 on a piece at z 700 sits at 850, inside it.
      var maxZ = Cam.Instance.Camera.transform.position.z + visibilityMaxZ;
      var minZ = Cam.Instance.Camera.transform.position.z + visibilityMinZ;
      var z = transform.position.z;

      if (firstVisible < posList.Count-1) {
        // Spawning stops at the first entry outside the window, so a later entry that is inside
        // still waits until every earlier one has spawned.
        for (var i = firstVisible + 1; i < posList.Count; i++) {
          var zpos = z + posList[i].z;

          if (zpos > minZ && zpos < maxZ) {
            firstVisible++;
            SetInstance(i, Prefabs[i], posList[i], rotList[i], scaleList[i]);
          }
          else {
            break;
          }
        }
      }

      // Recycling begins only after something has spawned and walks forward from the first
      // unrecycled entry, stopping at the first one not yet behind minZ.
      if (firstVisible >= 0 && lastVisible < posList.Count) {
        for (var i = lastVisible; i < posList.Count; i++) {
          if (z + posList[i].z < minZ) {
            lastVisible++;

            // Only an instance still under this root goes back to the pool, and one moved
            // elsewhere is just dropped from the list.
            if (Instances[i] && Instances[i].transform.parent == InstantiatedRoot.transform) {
              PrefabPool.Push(Prefabs[i], Instances[i]);
            }
            Instances[i] = null;
          }
          else {
            break;
          }
        }
      }
    }
  }

  #region public methods
  public void SetInstance(int idx, GameObject prefab, Vector3 pos, Quaternion ori, Vector3 scale) {
    while (Instances.Count <= idx) Instances.Add(null);
    if (!prefab) {
      Instances[idx] = null;
      return ;
    }

    var obj = PrefabPool.Pop(prefab, InstantiatedRoot.transform);
    obj.transform.localPosition = pos;
    obj.transform.localRotation = ori;
    obj.transform.localScale = scale;

    Instances[idx] = obj;
  }

  public void ClearInstances(bool safeToUsePool = true, bool removeRoot = false) {
    // Without the pool, every listed instance is destroyed. With it, each instance still under the
    // root is pushed back under the prefab at the same index, and entries beyond the prefab list
    // are skipped.
    if (!safeToUsePool) {
      foreach (var i in Instances) {
        if (i) Destroy(i);
      }
    }
    else {
      for (var i = 0; i < Instances.Count && i < Prefabs.Count; i++) {
        if (Instances[i] && Instances[i].transform.parent == InstantiatedRoot.transform) {
          PrefabPool.Push(Prefabs[i], Instances[i]);
        }
      }
    }

    Instances.Clear();

    if (removeRoot) {
      // The getter builds a fresh root on next use.
      Destroy(instantiatedRoot);
    }
  }

  public void Reload(bool safeToUsePool = true) {
    ClearInstances(safeToUsePool, false);
    // Decorations stream in again from the first entry.
    firstVisible = -1;
    lastVisible = 0;
  }

  public bool IsVisible(Camera cam) {
    var pos = transform.position.z;
    var maxZ = cam.transform.position.z + visibilityMaxZ;
    var minZ = cam.transform.position.z + visibilityMinZ;

    // The piece counts as visible while any part of the stretch from its z to its z plus the
    // spline length overlaps the window.
    return pos + SplineLength > minZ && pos < maxZ;
  }

  public void OnCreated() {
    TeleportManager.Register(this);
  }

  public void OnRecreated() {
    firstVisible = -1;
    lastVisible = 0;

    gameObject.SetActive(true);
    transform.parent = null;

    TeleportManager.Register(this);
  }

  public void OnRecycled() {
    // The piece is moved 500 units sideways, disabled and parked before its instances return to
    // the pool.
    transform.Translate(500f, 0f, 0f);
    gameObject.SetActive(false);
    transform.parent = RecycleBin;
    State = States.Deactive;

    ClearInstances(true, false);

    TeleportManager.Unregister(this);
  }

  public static Transform RecycleBin {
    get {
      if (recycleBin == null) recycleBin = new GameObject("RecycleBin").transform;
      return recycleBin;
    }
  }
  #endregion

  #region teleport
  public override void OnTeleport(Vector3 diff) {
    foreach (Spline s in GetComponentsInChildren<Spline>()) s.TransformPoints();
  }
  #endregion
}
