// Part of the engine stand-in's runtime (no engine counterpart): Object.Instantiate. A GameObject (or a component's
// GameObject) is cloned with its children and components; fields are copied as the engine does (serialized fields of
// game scripts, all state of engine components), references to objects inside the clone point at their copies, and the
// clone wakes (Awake/OnEnable) only when all of it is built and placed. ScriptableObjects and other assets are copied too.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace UnityEngine.StandIn
{
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (ReferenceEquals(original, null) || original.IsNullish)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Serialization.CloneContext context = new Serialization.CloneContext();
            GameObject sourceGo = original as GameObject;
            if (ReferenceEquals(sourceGo, null) && original is Component component)
            {
                sourceGo = component.m_GameObject;
            }
            if (!ReferenceEquals(sourceGo, null))
            {
                return InstantiateGameObject(original, sourceGo, context, parent, worldPositionStays, setPose, position, rotation);
            }
            if (original is ScriptableObject so)
            {
                ScriptableObject clone = World.CreateScriptableObjectRaw(so.GetType());
                context.Map[so] = clone;
                Serialization.CopyFields(so, clone, context);
                clone.name = so.name + "(Clone)";
                World.WakeScriptableObject(clone);
                return clone;
            }
            Object copy = (Object)FormatterServices.GetUninitializedObject(original.GetType());
            World.InitObject(copy);
            copy.name = original.name + "(Clone)";
            copy.hideFlags = original.hideFlags;
            context.Map[original] = copy;
            Serialization.CopyFields(original, copy, context);
            return copy;
        }

        private static Object InstantiateGameObject(Object original, GameObject source, Serialization.CloneContext context,
            Transform parent, bool worldPositionStays, bool setPose, Vector3 position, Quaternion rotation)
        {
            GameObject root = CloneHierarchy(source, context, true);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(context.Map))
            {
                Component from = pair.Key as Component;
                if (!ReferenceEquals(from, null) && !(from is Transform))
                {
                    if (from is Behaviour behaviour)
                    {
                        ((Behaviour)pair.Value).m_Enabled = behaviour.m_Enabled;
                    }
                    Serialization.CopyFields(from, pair.Value, context);
                }
            }

            Transform t = root.m_Transform;
            if (parent == null || worldPositionStays)
            {
                t.position = source.m_Transform.position;
                t.rotation = source.m_Transform.rotation;
                t.m_LocalScale = source.m_Transform.lossyScale;
            }
            if (parent != null)
            {
                t.SetParent(parent, worldPositionStays);
            }
            if (setPose)
            {
                t.position = position;
                t.rotation = rotation;
            }
            root.m_UnderConstruction = false;
            if (root.IsLive)
            {
                World.ActivateHierarchy(root);
            }
            return ReferenceEquals(original, source) ? root : context.Map[original];
        }

        private static GameObject CloneHierarchy(GameObject source, Serialization.CloneContext context, bool isRoot)
        {
            Transform from = source.m_Transform;
            RectTransform fromRect = from as RectTransform;
            GameObject clone = fromRect != null ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            clone.m_UnderConstruction = isRoot;
            clone.m_ActiveSelf = source.m_ActiveSelf;
            clone.layer = source.layer;
            clone.tag = source.tag;
            clone.hideFlags = source.hideFlags;
            context.Map[source] = clone;

            Transform to = clone.m_Transform;
            context.Map[from] = to;
            to.m_LocalPosition = from.m_LocalPosition;
            to.m_LocalRotation = from.m_LocalRotation;
            to.m_LocalScale = from.m_LocalScale;
            if (fromRect != null)
            {
                RectTransform toRect = (RectTransform)to;
                toRect.m_AnchorMin = fromRect.m_AnchorMin;
                toRect.m_AnchorMax = fromRect.m_AnchorMax;
                toRect.m_AnchoredPosition = fromRect.m_AnchoredPosition;
                toRect.m_SizeDelta = fromRect.m_SizeDelta;
                toRect.m_Pivot = fromRect.m_Pivot;
            }

            foreach (Component c in source.m_Components)
            {
                if (!(c is Transform) && !c.m_Destroyed)
                {
                    context.Map[c] = World.CreateComponentRaw(c.GetType(), clone);
                }
            }
            foreach (Transform child in from.m_Children)
            {
                GameObject childClone = CloneHierarchy(child.m_GameObject, context, false);
                Transform childTransform = childClone.m_Transform;
                World.Detach(childTransform);
                childTransform.m_Parent = to;
                World.Attach(childTransform);
            }
            return clone;
        }
    }
}
