/*
 * Replaces this placeholder by instantiating the model prefab under the same parent with the same
 * local position and rotation, then runs the model's config calls in order.
 */
using UnityEngine;
using System;

public class ModelProxy : MonoBehaviour
{
    [SerializeField]
    private TrolleyModel m_ModelPrefab;

    public TrolleyModel ReplaceProxy()
    {
        TrolleyModel model = UnityEngine.Object.Instantiate(m_ModelPrefab) as TrolleyModel;

        Transform parentTransform = transform;

        model.transform.parent = parentTransform.parent;
        model.transform.localPosition = parentTransform.localPosition;
        model.transform.localEulerAngles = parentTransform.localEulerAngles;

        model.ReloadCachedConfig();
        model.UpdateConfig();

        model.DestroyUnused();

        return model;
    }
}
