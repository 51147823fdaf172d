/*
 * Arranges a chain of rope-part transforms so that each part points at the next, and scales the
 * rope material's texture tiling by the distance between the first and last part. Parts can be
 * moved directly, or parented to other transforms through SetPosition, and each call re-aligns the
 * chain. autoFollow entries attach parts to their followers at Start. When refreshTileInUpdate is
 * set, Update re-aligns the chain whenever a followed part moves; otherwise Update disables the
 * component on its first run.
 */
using System;
using UnityEngine;

public class Rope : MonoBehaviour {
    /// <summary>
    /// When true, Start hides the rope after placing it; any later SetPosition call shows it again.
    /// </summary>
    [SerializeField]
    private bool startOff = true;
    public bool refreshTileInUpdate;
    public bool autoTileMaterial = true;

    [SerializeField]
    private Renderer ropeMaterial;

    [SerializeField]
    private Vector2 bumpTile = Vector2.zero;

    [SerializeField]
    private Vector2 diffuseTile = Vector2.zero;

    [SerializeField]
    private RopeAutoFollow[] autoFollow;

    [SerializeField]
    private Transform[] ropeParts;

    private MaterialPropertyBlock propertyBlock;

    public void EditorRefresh() {
        Refresh();
    }

    private void Start() {
        if (autoFollow != null && autoFollow.ContainsItems()) {
            for (var i = 0; i < autoFollow.Length; i++) {
                var follow = autoFollow[i];

                if (follow == null || follow.followParent == null) {
                    continue;
                }

                // Parents the part to its follower and snaps it there, which also activates the
                // object.
                SetPosition(follow.index, follow.followParent);
            }
        }

        Refresh();

        if (startOff) {
            gameObject.SetActive(false);
        }
    }

    private void Update() {
        if (!refreshTileInUpdate || autoFollow == null || autoFollow.Length == 0) {
            // With nothing to watch, the component turns itself off instead of checking every
            // frame.
            enabled = false;
            return;
        }

        var refresh = false;

        for (var i = 0; i < autoFollow.Length; i++) {
            var follow = autoFollow[i];

            if (follow == null || follow.index < 0 || follow.index > ropeParts.Length - 1) {
                continue;
            }

            var part = ropeParts[follow.index];

            // Once one part has moved, refresh stays true, so the remaining entries still record
            // their current positions.
            if (refresh || part.position != follow.lastRefreshPosition) {
                refresh = true;
                follow.lastRefreshPosition = part.position;
            }
        }

        if (refresh) {
            Refresh();
        }
    }

    /// <summary>
    /// Activates the object even when the index is out of range, then moves the part in world or
    /// local space and re-aligns the chain.
    /// </summary>
    public void SetPosition(int index, Vector3 position, bool localPosition = false) {
        if (!gameObject.activeInHierarchy) {
            gameObject.SetActive(true);
        }

        if (index < 0 || index > ropeParts.Length - 1) {
            return;
        }

        if (!localPosition) {
            ropeParts[index].position = position;
        } else {
            ropeParts[index].localPosition = position;
        }

        Refresh();
    }

    public void SetPosition(int index, Transform transformToFollow) {
        if (index < 0 || index > ropeParts.Length - 1) {
            return;
        }

        // SetParent keeps the part's world position; the following call then moves the part onto
        // the follower.
        ropeParts[index].SetParent(transformToFollow);
        SetPosition(index, transformToFollow.position);
    }

    public void SetPosition(int index, Transform transformToFollow, Vector3 localPosition) {
        if (index < 0 || index > ropeParts.Length - 1) {
            return;
        }

        // The local position is applied after parenting, so it is relative to transformToFollow.
        ropeParts[index].SetParentSafe(transformToFollow);
        SetPosition(index, localPosition, true);
    }

    /// <summary>
    /// Re-parents every part under the rope itself while keeping their world positions.
    /// </summary>
    public void ResetParent() {
        for (var i = 0; i < ropeParts.Length; i++) {
            if (ropeParts[i].parent != transform) {
                ropeParts[i].SetParent(transform);
            }
        }
    }

    /// <summary>
    /// Each part looks at the next one; the last part, or a part followed by a null, copies the
    /// last computed rotation, or identity if there is none. With parts A, B and C, A looks at B, B
    /// looks at C, and C takes B's rotation.
    /// </summary>
    private void Refresh() {
        var previousRotation = Quaternion.identity;

        for (var i = 0; i < ropeParts.Length; i++) {
            var part = ropeParts[i];

            if (part == null) {
                continue;
            }

            if (i == ropeParts.Length - 1 || ropeParts[i + 1] == null) {
                part.rotation = previousRotation;
            } else {
                part.transform.LookAt(ropeParts[i + 1].transform);
                previousRotation = part.rotation;
            }
        }

        // The tiling's Y is multiplied by the straight end-to-end distance: with diffuseTile (1,
        // 2) and ends 3 units apart, _Diffuse_ST becomes (1, 6, 0, 0), so the texture repeats
        // along the rope rather than stretching.
        if (autoTileMaterial && ropeMaterial != null && ropeParts != null && ropeParts.Length > 0) {
            var distance = Vector3.Distance(ropeParts[0].position, ropeParts[ropeParts.Length - 1].position);

            if (propertyBlock == null) {
                propertyBlock = new MaterialPropertyBlock();
            }

            // The current block is read first so that other properties already set on the renderer
            // are kept.
            ropeMaterial.GetPropertyBlock(propertyBlock);
            propertyBlock.SetVector("_NormalMap_ST", new Vector4(bumpTile.x, bumpTile.y * distance));
            propertyBlock.SetVector("_Diffuse_ST", new Vector4(diffuseTile.x, diffuseTile.y * distance));
            ropeMaterial.SetPropertyBlock(propertyBlock);
        }
    }

    /// <summary>
    /// Links a rope part index to a transform to follow; lastRefreshPosition holds the part's world
    /// position as of the last check in Update.
    /// </summary>
    [Serializable]
    public class RopeAutoFollow {
        public int index;
        public Transform followParent;

        [HideInInspector]
        public Vector3 lastRefreshPosition;
    }
}
