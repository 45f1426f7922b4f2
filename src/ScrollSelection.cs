/*
 * Provides the shared behavior of a scrolling list whose selected entry is eased into view. A
 * derived class fills _entries in LoadEntries. LoadEntriesProcess first returns the old entries to
 * the pool and resets state, then, after the frame ends, sizes the contents and selects
 * _initialEntryIndex. SelectEntry records the new and previous indices, computes a clamped snap
 * target and clears _snap, and Update then moves the contents toward that target each frame until
 * it lands. The drag callbacks either halt easing or, with UseDraggingSelection, select whichever
 * entry lies nearest a baseline while the drag continues.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// [Abstract-Class]
/// </summary>
public abstract class ScrollSelection : MonoBehaviour {
    public Vector2 PaddingLT = Vector2.zero;
    public Vector2 PaddingRB = Vector2.zero;
    public bool UseDraggingSelection = false;
    public Vector2 Offset = Vector2.zero;
    public Vector2 SelectionOffset = Vector2.zero;

    #region VARIABLES
    /// <summary>
    /// _rttrSelection is the viewport and _rttrContents is the scrolled content; both stay null
    /// without a child named Selection, and most methods then return early or return zero.
    /// </summary>
    protected RectTransform _rttrSelection = null;
    protected RectTransform _rttrContents = null;
    protected ScrollRect _sr = null;
    protected List<GameObject> _entries = null;
    /// <summary>
    /// Indices into _entries, where -1 means none; _prevEntryIndex serves only to send OnDeselected
    /// to the entry that lost selection.
    /// </summary>
    protected int _currentEntryIndex = -1;
    protected int _prevEntryIndex = -1;
    protected int _initialEntryIndex = -1;
    protected bool _dragging = false;
    /// <summary>
    /// True means easing is finished or suspended; Update moves the contents only while this is
    /// false and no drag is in progress.
    /// </summary>
    protected bool _snap = false;
    protected Vector2 _snapPosition = Vector2.zero;
    #endregion // VARIABLES

    #region PROPERTIES
    #endregion // PROPERTIES

    #region MonoBehaviour
    protected virtual void Awake() {
        this._entries = new List<GameObject>();

        var trans_selection = this.transform.Find("Selection");
        if (trans_selection != null) {
            this._sr = trans_selection.GetComponent<ScrollRect>();
            this._rttrSelection = trans_selection as RectTransform;
            this._rttrContents = (this._sr != null) ? this._sr.content : null;
        }

        // ResetVariables moves the contents only when a "Selection" ScrollRect was found.
        this.ResetVariables();
    }

    protected virtual void Update() {
        if (this._snap == true) {
            return;
        }

        // While a drag is in progress, easing stops so that it does not fight the ScrollRect.
        if (this._dragging == true) {
            return;
        }

        if (this._rttrContents == null) {
            return;
        }

        if (this._sr == null) {
            return;
        }

        var current = this._rttrContents.anchoredPosition;
        var goal = this._snapPosition;
        var diff_x = Mathf.Abs(current.x - goal.x);
        var diff_y = Mathf.Abs(current.y - goal.y);

        // Within 3 units on both axes, the contents jump to the target and easing stops.
        // Otherwise, Lerp with t = deltaTime × 5 covers about 8% of the remaining gap per frame at
        // 60 fps, so a 100-unit gap shrinks to about 92 after one frame.
        if (diff_x < 3f && diff_y < 3f) {
            this._rttrContents.anchoredPosition = this._snapPosition;
            this._snap = true;
        }
        else {
            // An axis that the ScrollRect does not scroll is set straight to the target component
            // instead of being eased.
            if (this._sr.horizontal == true) {
                goal.x = Mathf.Lerp(current.x, goal.x, Time.deltaTime * 5f);
            }

            if (this._sr.vertical == true) {
                goal.y = Mathf.Lerp(current.y, goal.y, Time.deltaTime * 5f);
            }

            this._rttrContents.anchoredPosition = goal;
        }
    }
    #endregion // MonoBehaviour

    #region FUNCTION
    protected void ResetVariables() {
        this._snapPosition = Vector2.zero;
        this._currentEntryIndex = -1;
        this._prevEntryIndex = -1;
        this._initialEntryIndex = -1;
        this._snap = true; // 처음엔 자동으로 움직여선 안됨
        if (this._rttrContents != null) {
            this._rttrContents.anchoredPosition = Vector2.zero;
        }
    }

    protected virtual IEnumerator LoadEntriesProcess() {
        this.ClearEntries();
        this.ResetVariables();

        // Derived Class
        this.LoadEntries();

        // Sizing and selection wait until the end of the frame, so both are computed after the
        // frame in which the derived class created its entries.
        yield return new WaitForEndOfFrame();

        this.CalculateContentsSizeAndPosition();
        // ResetVariables set _initialEntryIndex to -1, so nothing is selected unless LoadEntries
        // assigned it.
        this.SelectEntry(this._initialEntryIndex);
    }

    protected virtual void SelectEntry(int index) {
        if (index < 0) {
            return;
        }

        if (index >= this._entries.Count) {
            return;
        }

        // Reselecting the current entry does nothing, so OnSelected never fires twice in a row for
        // the same entry.
        if (index == this._currentEntryIndex) {
            return;
        }

        var entry = this._entries[index];
        if (entry == null) {
            return;
        }

        var entry_rttr = entry.transform as RectTransform;
        var entry_se = entry.GetComponent<SelectionEntry>();
        // An entry without a SelectionEntry is ignored, and the indices stay unchanged.
        if (entry_se == null) {
            return;
        }

        this._prevEntryIndex = this._currentEntryIndex;
        this._currentEntryIndex = index;
        this._snapPosition = this.CalculateSnapPosition(entry_rttr.anchoredPosition);
        this._snap = false;

        // The new entry is notified before the previous one is deselected.
        entry_se.OnSelected();

        var prev_entry = this.GetPrevEntry();
        if (prev_entry != null) {
            var prev_entry_se = prev_entry.GetComponent<SelectionEntry>();
            if (prev_entry_se != null) {
                prev_entry_se.OnDeselected();
            }
        }
    }

    protected void DeselectCurrentEntry() {
        // The snap target and _snap are left as they are, so the contents keep easing toward the
        // last selected entry; with no current entry, the previous index becomes -1 and no entry
        // is notified.
        this._prevEntryIndex = this._currentEntryIndex;
        this._currentEntryIndex = -1;

        var prev_entry = this.GetPrevEntry();
        if (prev_entry != null) {
            var prev_entry_se = prev_entry.GetComponent<SelectionEntry>();
            if (prev_entry_se != null) {
                prev_entry_se.OnDeselected();
            }
        }
    }

    /// <summary>
    /// Returns null for any index outside the list instead of throwing.
    /// </summary>
    protected GameObject GetEntry(int index) {
        if (this._entries == null) {
            return null;
        }

        if (this._entries.Count <= 0) {
            return null;
        }

        if (index < 0) {
            return null;
        }

        if (this._entries.Count <= index) {
            return null;
        }

        return this._entries[index];
    }

    protected GameObject GetCurrentEntry() {
        if (this._entries == null) {
            return null;
        }

        if (this._currentEntryIndex < 0) {
            return null;
        }

        if (this._currentEntryIndex >= this._entries.Count) {
            return null;
        }

        return this._entries[this._currentEntryIndex];
    }

    protected GameObject GetPrevEntry() {
        if (this._entries == null) {
            return null;
        }

        if (this._prevEntryIndex < 0) {
            return null;
        }

        if (this._prevEntryIndex >= this._entries.Count) {
            return null;
        }

        return this._entries[this._prevEntryIndex];
    }

    protected void ClearEntries() {
        if (this._entries == null) {
            return;
        }

        // Every entry goes back to the pool before the list is emptied.
        for (int i = 0; i < this._entries.Count; i++) {
            ObjectPoolManager.Instance.ReturnGameObject(this._entries[i]);
        }

        this._entries.Clear();
    }

    public virtual void OnStartDragging() {
        // With dragging selection, easing resumes toward the last target chosen during the drag
        // once OnStopDragging clears _dragging. Without it, _snap = true halts easing until the
        // next SelectEntry, so the ScrollRect's own drag and inertia stay in control.
        if (this.UseDraggingSelection == true) {
            this._dragging = true;
            this._snap = false;
        }
        else {
            this._snap = true;
        }
    }

    public virtual void OnDragging(Vector2 position) {
        if (this.UseDraggingSelection == false) {
            return;
        }

        if (this._dragging == false) {
            return;
        }

        // The baseline and each entry are compared in the viewport's space via
        // ConvertAnchoredPosition. Squared distance preserves the ordering without a square root,
        // and the strict < keeps the earlier index on ties. An empty list leaves shortest_index at
        // -1, so nothing is selected.
        var criterion = this.CalculateDraggingSelectionBaseline();
        var shortest = float.MaxValue;
        var shortest_index = -1;

        for (int i = 0; i < this._entries.Count; i++) {
            var entry = this._entries[i];
            var entry_rttr = entry.transform as RectTransform;
            var entry_pos = MathUtility.ConvertAnchoredPosition(entry_rttr, this._rttrSelection);
            var dist = (criterion - entry_pos).SqrMagnitude();

            if (dist < shortest) {
                shortest = dist;
                shortest_index = i;
            }
        }

        if (shortest_index >= 0 && this._currentEntryIndex != shortest_index) {
            this.SelectEntry(shortest_index);
        }
    }

    public virtual void OnStopDragging() {
        if (this.UseDraggingSelection == true) {
            this._dragging = false;
        }
    }
    #endregion // FUNCTION

    #region ABSTRACT_FUNCTION
    /// <summary>
    /// Returns the viewport origin unless overridden.
    /// </summary>
    protected virtual Vector2 CalculateDraggingSelectionBaseline() {
        return Vector2.zero;
    }

    protected virtual Vector2 CalculateSnapPosition(Vector2 ap) {
        if (this._rttrSelection == null) {
            return Vector2.zero;
        }

        if (this._rttrContents == null) {
            return Vector2.zero;
        }

        if (this._sr == null) {
            return Vector2.zero;
        }

        var current_contents_pos = this._rttrContents.anchoredPosition;
        var contents_rect = this._rttrContents.rect;
        
        // Scrolling direction : Horizontal
        if (this._sr.horizontal) {
            // Centers the entry's middle, taking its width as Offset.x, in the viewport, then
            // clamps the result into [-(content width - viewport width), 0]. Example: with a
            // viewport of 800, content of 2000, ap.x of 1000 and Offset.x of 200, the goal is 400
            // - 1100 = -700, which lies inside [-1200, 0]; ap.x of 0 gives 300, which is clamped
            // to 0. Content no wider than the viewport keeps its current x.
            if (contents_rect.width > this._rttrSelection.rect.width) {
                var goal_x = (this._rttrSelection.rect.width * 0.5f) - (ap.x + this.Offset.x * 0.5f);
                var max_x = Mathf.Max(0f, contents_rect.width - this._rttrSelection.rect.width);
                current_contents_pos.x = Mathf.Clamp(goal_x, -max_x, 0f);
            }
        }

        // Scrolling direction : Vertical
        if (this._sr.vertical) {
            if (contents_rect.height > this._rttrSelection.rect.height) {
                // Entry y values are negative going down, so the sign flip turns them into a
                // positive scroll. Example: with a viewport height of 600, content of 1500, ap.y
                // of -900 and Offset.y of 100, the goal is -(300 - 950) = 650, which lies inside
                // [0, 900].
                var goal_y = (((this._rttrSelection.rect.height * 0.5f) + (ap.y + this.Offset.y * -0.5f)) * -1f);
                var max_y = Mathf.Max(0f, contents_rect.height - this._rttrSelection.rect.height);
                current_contents_pos.y = Mathf.Clamp(goal_y, 0f, max_y);
            }
        }

        return current_contents_pos;
    }

    protected virtual void CalculateContentsSizeAndPosition() {
        if (this._rttrSelection == null) {
            return;
        }

        if (this._rttrContents == null) {
            return;
        }

        if (this._entries == null) {
            return;
        }

        // The non-scrolling axis keeps its sizeDelta and grows by both absolute paddings. Each
        // scrolling axis is replaced by entry count × Offset plus both paddings; for example, 5
        // entries with Offset.x 200 and paddings of 20 and 20 give a width of 1040.
        var new_size = this._rttrContents.sizeDelta;
        new_size.x += Mathf.Abs(this.PaddingLT.x) + Mathf.Abs(this.PaddingRB.x);
        new_size.y += Mathf.Abs(this.PaddingLT.y) + Mathf.Abs(this.PaddingRB.y);

        if (this._sr != null && this._sr.horizontal) {
            new_size.x = (this._entries.Count * this.Offset.x) + this.PaddingLT.x + this.PaddingRB.x;
        }

        if (this._sr != null && this._sr.vertical) {
            new_size.y = (this._entries.Count * this.Offset.y) + this.PaddingLT.y + this.PaddingRB.y;
        }

        this._rttrContents.sizeDelta = new_size;
        // The contents start at SelectionOffset, and the following SelectEntry eases them from
        // there.
        this._rttrContents.anchoredPosition = this.SelectionOffset;
    }

    protected Vector2 CalculateEntryPosition(int h_index, int v_index) {
        if (this._sr == null) {
            return Vector2.zero;
        }

        // x grows rightward and y is negated to grow downward, matching the negative anchored
        // positions that CalculateSnapPosition expects. Example: h_index 2, v_index 1, Offset
        // (200, 150) and PaddingLT (20, 10) give (420, -160).
        var x = (h_index * this.Offset.x) + this.PaddingLT.x;
        var y = ((v_index * this.Offset.y) + this.PaddingLT.y) * -1;

        return new Vector2(x, y);
    }

    /// <summary>
    /// Implementations must add their spawned entries to _entries, since nothing else fills it, and
    /// may set _initialEntryIndex to choose the first selection.
    /// </summary>
    protected abstract void LoadEntries();
    #endregion // ABSTRACT_FUNCTION

    #region CALLBACK
    #endregion // CALLBACK
}
