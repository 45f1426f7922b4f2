using UnityEngine;

/// <summary>
/// [Abstract-Class]
/// </summary>
public abstract class SelectionEntry : ObjectPoolEntry {

    #region VARIABLES
    /// <summary>
    /// Position of this entry within the owning list.
    /// </summary>
    [HideInInspector]
    public int Index = 0;

    [HideInInspector]
    public float Offset = 0f;
    #endregion // VARIABLES

    #region PROPERTIES
    #endregion // PROPERTIES

    #region ABSTRACT_FUNCTION
    /// <summary>
    /// Called from ScrollSelection's SelectEntry()
    /// </summary>
    public abstract void OnSelected();

    /// <summary>
    /// Called from ScrollSelection's SelectEntry() and DeselectCurrentEntry()
    /// </summary>
    public abstract void OnDeselected();
    #endregion // ABSTRACT_FUNCTION

    #region CALLBACK
    #endregion // CALLBACK
}
