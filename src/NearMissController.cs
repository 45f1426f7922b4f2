/*
 * Shows a pooled UI popup that follows a world position: every LateUpdate projects Position
 * through the main camera into the canvas rectangle UIManager exposes and moves the popup there.
 * OnUsed restarts a 3-second lifetime and a coroutine that scales the popup from 0.5 up to 1.5
 * over 0.1 s and then back to 1 over 0.05 s. Update hands the object back to the pool once that
 * lifetime has passed. Combo selects one of five colors by range.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class NearMissController : ObjectPoolEntry {

    [HideInInspector]
    public int Combo = 0;

    [HideInInspector]
    public Vector3 Position = Vector3.zero;

    /// <summary>
    /// Null when this object has no RectTransform, in which case LateUpdate does nothing.
    /// </summary>
    private RectTransform _rttr = null;

    /// <summary>
    /// Seconds since the last OnUsed; it is reset there so that a reused popup gets a full
    /// lifetime.
    /// </summary>
    private float _timeElapsed = 0f;

    private readonly float _kStartScale = 0.5f;
    private readonly float _kExpandScale = 1.5f;
    private readonly float _kExpandDuration = 0.1f;
    private readonly float _kContractScale = 1f;
    private readonly float _kContractDuration = 0.05f;
    private readonly float _kDestructionTime = 3f;
    
    protected override void Awake() {
        base.Awake();

        this._rttr = this.transform as RectTransform;
    }

    private void Update() {
        // The comparison is strictly greater than 3 s, so at 60 fps the return happens at about
        // the 181st frame after OnUsed.
        if (this.UpdateDestructionTime()) {
            ObjectPoolManager.Instance.ReturnGameObject(this.gameObject);
        }
    }

    private void LateUpdate() {
        if (this._rttr == null) {
            return;
        }

        var rttr_canvas_3d = UIManager.Instance.RttrCanvas3D;
        if (rttr_canvas_3d == null) {
            return;
        }

        // The next call passes null as the camera, which treats the canvas as screen-space overlay
        // so the screen point maps straight into its local space; if the mapping fails, the popup
        // keeps its last position.
        var screen_position = RectTransformUtility.WorldToScreenPoint(Camera.main, this.Position);
        Vector2 local_position = Vector2.zero;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rttr_canvas_3d, screen_position, null, out local_position) == false) {
            return;
        }

        this._rttr.localPosition = local_position;
    }

    public override void OnUsed(Transform parent) {
        base.OnUsed(parent);

        this._timeElapsed = 0f;
        this.StartCoroutine(this.PopUpProcess());
    }

    private bool UpdateDestructionTime() {
        this._timeElapsed += Time.deltaTime;

        if (this._timeElapsed > this._kDestructionTime) {
            return true;
        }

        return false;
    }

    private IEnumerator PopUpProcess() {
        if (this._transform == null) {
            yield break;
        }

        float ratio = 0f;

        while(ratio < 1f) {
            // Lerp clamps t to 1, so overshooting on the last frame is harmless; at 60 fps the
            // ratio grows by about 0.167 per frame, so the expansion takes about 6 frames.
            ratio += Time.deltaTime * (1f / this._kExpandDuration);

            var scale = Mathf.Lerp(this._kStartScale, this._kExpandScale, ratio);
            this._rttr.localScale = Vector3.one * scale;

            yield return null;
        }
        this._rttr.localScale = Vector3.one * this._kExpandScale;

        ratio = 0f;
        while(ratio < 1f) {
            // At 0.05 s, the contraction spans about 3 frames at 60 fps.
            ratio += Time.deltaTime * (1f / this._kContractDuration);

            var scale = Mathf.Lerp(this._kExpandScale, this._kContractScale, ratio);
            this._rttr.localScale = Vector3.one * scale;

            yield return null;
        }
        this._rttr.localScale = Vector3.one * this._kContractScale;
    }

    /// <summary>
    /// Combo values below 3, 3 to 5, 6 to 9, 10 to 15, and 16 or more each map to their own color;
    /// a negative Combo falls into the first range.
    /// </summary>
    private Color GetComboColor() {
        if (this.Combo < 3) {
            return new Color32(208, 145, 51, 255);
        }

        if (this.Combo <= 5) {
            return new Color32(249, 249, 249, 255);
        }

        if (this.Combo <= 9) {
            return new Color32(243, 246, 63, 255);
        }

        if (this.Combo <= 15) {
            return new Color32(101, 253, 52, 255);
        }

        return new Color32(38, 201, 255, 255);
    }
}
