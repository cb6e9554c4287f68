using UnityEngine;

/// <summary>
/// A form: LoadGame makes the object of the prefab "UI/" + formName under the UI root, hidden
/// until Show.
/// </summary>
public class UIBase
{
    private static Transform uiRoot = null;
    protected string formName;
    private GameObject objSelf;

    public Transform TranSelf
    {
        get { return objSelf.transform; }
    }
    public bool Visible
    {
        get { return objSelf.activeSelf; }
    }

    protected virtual void LoadGame()
    {
        if (uiRoot == null)
        {
            uiRoot = new GameObject("UI Root").transform;
        }
        objSelf = Object.Instantiate<GameObject>(Resources.Load<GameObject>("UI/" + formName), uiRoot);
        objSelf.name = formName;
        objSelf.SetActive(false);
    }
    public virtual void Show()
    {
        objSelf.SetActive(true);
    }
    public virtual void Hide()
    {
        objSelf.SetActive(false);
    }
}
