/*
 * Keeps an object centred on its parent. Start fetches an AnimationManager from the same object
 * and applies m_scale through SetScale. SetScale optionally scales uniformly, then places x and y
 * at the parent renderer's bounds centre and z 0.2 closer than the parent. Without a parent
 * renderer it falls back to the parent's position.
 */
using UnityEngine;

public class LinkedObject : MonoBehaviour
{
    public bool m_forceScale = true;
    public float m_scale = 1.0f;
    private AnimationManager anim;
    private Renderer parentRenderer;
    private Transform parentTransform;
    private bool m_refresh = false;

    void Start()
    {
        anim = gameObject.GetComponent<AnimationManager>();
        // anim is only assigned here, so a SetScale call made before Start scales the transform
        // but not the AnimationManager.
        SetScale(m_scale);
    }

    public virtual void SetScale(float scale)
    {
        m_scale = scale;

        if (m_forceScale)
        {
            if (anim != null)
            {
                anim.SetScale(scale, false);
            }
            transform.localScale = new Vector3(m_scale, m_scale, m_scale);
        }

        Vector3 pos = gameObject.transform.position;
        // A parent is required: parentTransform is dereferenced below.
        parentTransform = transform.parent;

        // The parent renderer is cached, and looked up again after a reparent.
        if (parentRenderer == null || parentRenderer.transform != parentTransform)
        {
            parentRenderer = parentTransform.GetComponent<Renderer>();
        }

        //Return to parent
        if (parentRenderer != null)
        {
            Vector3 center = parentRenderer.bounds.center;

            pos.x = center.x;
            pos.y = center.y;
            // For example, a parent at z 5 puts this object at z 4.8.
            pos.z = parentTransform.position.z - 0.2f;
        }
        else
        {
            pos = transform.parent.position;
            pos.z -= 0.2f;
        }

        gameObject.transform.position = pos;
    }
}
