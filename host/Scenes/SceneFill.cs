using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using Object = UnityEngine.Object;

namespace Host.Scenes
{
    /// <summary>
    /// Gives a component the objects its scene file would give it: each empty serialized reference
    /// gets a plain object of the field's type (a child object holding that component, a prefab for a
    /// field named as a prefab or template, a new asset for a ScriptableObject), filled the same way
    /// down to a few levels. Values a builder sets itself are kept.
    /// </summary>
    public static class SceneFill
    {
        private const int MaxDepth = 4;

        /// <summary>The plain kind a scene would hold where a field names an abstract engine type.</summary>
        private static readonly Dictionary<Type, Type> s_Concrete = new Dictionary<Type, Type>
        {
            { typeof(TMPro.TMP_Text), typeof(TMPro.TextMeshProUGUI) },
            { typeof(UnityEngine.UI.Graphic), typeof(UnityEngine.UI.Image) },
            { typeof(UnityEngine.UI.MaskableGraphic), typeof(UnityEngine.UI.Image) },
            { typeof(UnityEngine.UI.Selectable), typeof(UnityEngine.UI.Button) },
            { typeof(Collider), typeof(BoxCollider) },
            { typeof(Renderer), typeof(MeshRenderer) },
            { typeof(LansaRex.CameraSystem.BaseCameraModule), typeof(LansaRex.CameraSystem.FixedCameraModule) },
            { typeof(UnityEngine.UI.LayoutGroup), typeof(UnityEngine.UI.VerticalLayoutGroup) },
        };

        /// <summary>Components that the scene's objects hold beside the one a field names, because that one's code reads them.</summary>
        private static readonly Dictionary<Type, Type[]> s_Companions = new Dictionary<Type, Type[]>
        {
            { typeof(PlayerAvatarWidget), new[] { typeof(UIFollower), typeof(CanvasGroup) } },
            { typeof(Frantics.UIServer.UIServerImageScaleAnimation), new[] { typeof(UIFollower) } },
            { typeof(Frantics.UI.UIServerMessageWidget), new[] { typeof(CanvasGroup) } },
            { typeof(Frantics.UIServer.UIServerGameTimer), new[] { typeof(CanvasGroup), typeof(Animator) } },
            { typeof(Frantics.UI.CountdownUI), new[] { typeof(Animator), typeof(AnimationCallback) } },
            { typeof(Frantics.UIServer.UIHelp), new[] { typeof(Canvas) } },
            { typeof(LansaRex.CameraSystem.ModularCamera), new[] { typeof(Camera) } },
            { typeof(Frantics.PlayerComponents.ServerPlayer), new[] { typeof(Rigidbody), typeof(CapsuleCollider) } },
            { typeof(Frantics.Jog.JogPlayer), new[] { typeof(Frantics.PlayerComponents.PlayerMovementController) } },
            { typeof(Frantics.Jog.JogAI), new[] { typeof(GalvoNor.AI.AISwipeMovement) } },
            { typeof(Frantics.Heavy.HeavyPlayer), new[] { typeof(Frantics.PlayerComponents.PlayerMovementController) } },
            { typeof(Frantics.Heavy.HeavyAI), new[] { typeof(GalvoNor.AI.AIGyroMovement), typeof(GalvoNor.AI.AISteerToTarget), typeof(GalvoNor.AI.AISteerGuardArea) } },
            { typeof(Frantics.Psycho.PsychoPlayer), new[] { typeof(Frantics.PlayerComponents.PlayerMovementController) } },
            { typeof(Frantics.Psycho.PsychoAI), new[] { typeof(GalvoNor.AI.AIGyroMovement), typeof(GalvoNor.AI.AISteerToTarget) } },
            { typeof(Frantics.Ice.IcePlayer), new[] { typeof(Frantics.PlayerComponents.PlayerMovementController) } },
            { typeof(Frantics.Chu.ChuAI), new[] { typeof(GalvoNor.AI.AIGyroMovement), typeof(GalvoNor.AI.AISteerToTarget) } },
            { typeof(Frantics.Kings.KingsPlayer), new[] { typeof(Frantics.PlayerComponents.PlayerMovementController), typeof(Frantics.Kings.KingsPlayerSmash), typeof(Frantics.Kings.KingsPlayerAirControl) } },
            { typeof(Frantics.Kings.KingsAI), new[] { typeof(GalvoNor.AI.AIGyroMovement), typeof(GalvoNor.AI.AISteerToTarget) } },
            { typeof(Frantics.Lock.LockPlayer), new[] { typeof(Frantics.PlayerComponents.PlayerMovementController) } },
            { typeof(Frantics.Lock.LockAI), new[] { typeof(GalvoNor.AI.AIGyroMovement), typeof(GalvoNor.AI.AISteerToTarget) } },
            { typeof(Frantics.Trappy.TrappyAI), new[] { typeof(GalvoNor.AI.AISwipeMovement) } },
            { typeof(Frantics.Flap.FlapAI), new[] { typeof(GalvoNor.AI.AIGyroMovement), typeof(GalvoNor.AI.AISteerGuardArea) } },
            { typeof(Frantics.SelScreenNavigator), new[] { typeof(Canvas) } },
            { typeof(Frantics.SelBaseScreenController), new[] { typeof(CanvasGroup) } },
            { typeof(Frantics.SelMessagePanel), new[] { typeof(CanvasGroup), typeof(UnityEngine.UI.Image) } },
            { typeof(Frantics.SelMenuButton), new[] { typeof(UnityEngine.UI.Button) } },
            { typeof(Frantics.UI.ClientSettingsPanel), new[] { typeof(CanvasGroup) } },
            { typeof(UnityEngine.UI.Button), new[] { typeof(UnityEngine.UI.Image) } },
            { typeof(Frantics.UI.TargetAvatarButton), new[] { typeof(UnityEngine.UI.Button), typeof(Animator) } },
            { typeof(Frantics.UI.PressButton), new[] { typeof(UnityEngine.UI.Button), typeof(Animator) } },
            { typeof(Frantics.UI.SkipButton), new[] { typeof(UnityEngine.UI.Button), typeof(Animator), typeof(ButtonFillController) } },
        };

        /// <summary>Prefab kinds whose templates need values a plain fill can't give: made by their own builder.</summary>
        private static readonly Dictionary<Type, Func<Component>> s_Templates = new Dictionary<Type, Func<Component>>
        {
            { typeof(Frantics.UI.UIServerMessageWidget), Widgets.MessageWidget },
            { typeof(Frantics.UIButtonsAvailable), Widgets.ButtonsAvailable },
            { typeof(PlayerAvatarWidget), Widgets.AvatarWidget },
            { typeof(Frantics.UIServer.UIRoundScoreScreen), Widgets.RoundScoreScreen },
            { typeof(Frantics.UI.DistanceIndicator), Widgets.DistanceIndicator },
            { typeof(Frantics.UI.CountdownUI), Widgets.Countdown },
            { typeof(Frantics.UIServer.UIStateOfGame), Widgets.StateOfGame },
        };

        /// <summary>Prefabs held as plain objects whose copies the code expects to hold a component: made by their own builder, by field name.</summary>
        private static readonly Dictionary<string, Func<Component>> s_NamedTemplates = new Dictionary<string, Func<Component>>
        {
            { "m_PlayerAvatarWidgetPrefab", () => SceneKit.Prefab<UIPlayerAvatarWidget_Client>("PlayerAvatarWidget") },
            { "m_FoxTipPrefab", Widgets.TextBubble },
            { "m_AnimalResponsePrefab", Widgets.TextBubble },
            { "m_DialogueViewPrefab", () => SceneKit.Prefab<Frantics.UI.WalkDialogue>("DialogueView") },
        };

        /// <summary>Kinds that a scene links by hand (one screen to another): never made up, left empty when a builder does not set them.</summary>
        private static readonly Type[] s_Linked = { typeof(Frantics.SelBaseScreenController) };

        /// <summary>
        /// Adds, before a kind is added, the plain kind for each abstract kind its RequireComponent
        /// names (which the engine can't add by itself): a scene's object holds a concrete one.
        /// </summary>
        public static void AddRequired(GameObject go, Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && required.IsAbstract && s_Concrete.TryGetValue(required, out Type concrete) && go.GetComponent(required) == null)
                    {
                        go.AddComponent(concrete);
                    }
                }
            }
        }

        /// <summary>Adds the companions of a kind (and of its base kinds) that the object does not hold yet.</summary>
        public static void AddCompanions(GameObject go, Type type)
        {
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                if (s_Companions.TryGetValue(t, out Type[] companions))
                {
                    foreach (Type companion in companions)
                    {
                        if (go.GetComponent(companion) == null)
                        {
                            go.AddComponent(companion);
                        }
                    }
                }
            }
        }

        public static T Fill<T>(this T component) where T : Component
        {
            Fill(component, 0, new HashSet<Type>());
            return component;
        }

        private static void Fill(object target, int depth, HashSet<Type> building)
        {
            Fill(target, (target as Component) != null ? ((Component)target).transform : null, depth, building);
        }

        /// <summary>
        /// Fills the target's empty references; the objects made for them go under parent. A
        /// [Serializable] class of the game held in a field is filled the same way, its objects
        /// under the same parent, as the scene file holds them inline.
        /// </summary>
        private static void Fill(object target, Transform parent, int depth, HashSet<Type> building)
        {
            if (depth >= MaxDepth)
            {
                return;
            }
            for (Type type = target.GetType(); type != null && type.Assembly.GetName().Name == "Game"; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(field))
                    {
                        continue;
                    }
                    object current = field.GetValue(target);
                    if (!IsEmpty(current))
                    {
                        if (IsInlineClass(field.FieldType))
                        {
                            Fill(current, parent, depth + 1, building);
                        }
                        continue;
                    }
                    object value = Make(field.FieldType, field.Name, parent, depth, building);
                    if (value != null)
                    {
                        field.SetValue(target, value);
                    }
                }
            }
        }

        /// <summary>A plain UI object: a rect with a text child, which code that looks for a label or a first child finds.</summary>
        private static GameObject WithLabel(GameObject go)
        {
            go.AddComponent<RectTransform>();
            SceneKit.Make("Text", go.transform).AddComponent<TMPro.TextMeshProUGUI>();
            return go;
        }

        private static bool IsInlineClass(Type type)
        {
            return type.IsClass && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false)
                && type.Assembly.GetName().Name == "Game";
        }

        private static bool IsSerialized(FieldInfo field)
        {
            return (field.IsPublic || field.IsDefined(typeof(SerializeField), true)) && !field.IsNotSerialized && !field.IsInitOnly;
        }

        private static bool IsEmpty(object value)
        {
            return value == null || (value is Object o && o == null);
        }

        private static object Make(Type type, string fieldName, Transform parent, int depth, HashSet<Type> building)
        {
            string name = fieldName.StartsWith("m_") ? fieldName.Substring(2) : fieldName;
            bool prefab = name.IndexOf("Prefab", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Template", StringComparison.OrdinalIgnoreCase) >= 0;
            if (s_Concrete.TryGetValue(type, out Type concrete))
            {
                type = concrete;
            }
            if (building.Contains(type) || type.IsAbstract || type.IsInterface || s_Linked.Any(t => t.IsAssignableFrom(type)))
            {
                return null;
            }
            if (type == typeof(GameObject) && s_NamedTemplates.TryGetValue(fieldName, out Func<Component> named))
            {
                return named().gameObject;
            }
            if (type == typeof(GameObject))
            {
                return WithLabel(prefab ? Engine.CreatePrefab(name) : SceneKit.Make(name, parent));
            }
            if (type == typeof(RectTransform))
            {
                return WithLabel(SceneKit.Make(name, parent)).AddComponent<RectTransform>();
            }
            if (type == typeof(Transform))
            {
                return SceneKit.Make(name, parent).AddComponent<RectTransform>();
            }
            if (prefab && s_Templates.TryGetValue(type, out Func<Component> template))
            {
                return template();
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = prefab ? Engine.CreatePrefab(name) : SceneKit.Make(name, parent);
                go.AddComponent<RectTransform>();
                AddRequired(go, type);
                Component component = go.GetComponent(type) ?? go.AddComponent(type);
                AddCompanions(go, type);
                foreach (Component companion in go.GetComponents<Component>())
                {
                    if (companion != component)
                    {
                        Fill(companion, depth + 1, building);
                    }
                }
                building.Add(type);
                Fill(component, depth + 1, building);
                building.Remove(type);
                return component;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject asset = ScriptableObject.CreateInstance(type);
                asset.name = name;
                return asset;
            }
            if (type == typeof(Material))
            {
                return new Material((Shader)null) { name = name };
            }
            if (typeof(Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var asset = (Object)Activator.CreateInstance(type);
                asset.name = name;
                return asset;
            }
            return null;
        }
    }
}
