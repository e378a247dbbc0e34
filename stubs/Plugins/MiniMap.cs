// Stand-in for the bl_MiniMap plug-in (bl_MiniMap, bl_MiniMapItem): a map view that follows its target and removable icons.
using UnityEngine;

public class bl_MiniMap : MonoBehaviour
{
    // The followed object; the map keeps its own height and sits above the target.
    public GameObject m_Target;

    void LateUpdate()
    {
        if (m_Target == null)
            return;
        Vector3 p = m_Target.transform.position;
        transform.position = new Vector3(p.x, transform.position.y, p.z);
    }
}

public class bl_MiniMapItem : MonoBehaviour
{
    // The icon shown on the map for this object, if any.
    public GameObject icon;
    public bool removed { get; private set; }

    public void DestroyItem(bool immediate)
    {
        if (removed)
            return;
        removed = true;
        if (icon != null)
            Destroy(icon);
        Debug.Log("[minimap] item removed " + name + (immediate ? " (immediate)" : ""));
    }
}
