/*
 * Holds the secret client's scene context. The injector finds the nearest SecretClientSceneContext
 * at or above the object and logs a warning when none is found. The context exposes the rules and
 * networking as typed views of base members, each cast on first access and then cached.
 */
using UnityEngine;
using Frantics.Core;
using UnityEngine.Networking;
using TMPro;

namespace Frantics.Secret
{
public static class SecretClientSceneContextInjector
{
	public static void Inject(this ISecretClientSceneContextInjector context, GameObject gameObject)
	{
	    context.SecretClientSceneContext = gameObject.GetComponentInParent<SecretClientSceneContext>();
        if (context.SecretClientSceneContext == null)
            D.GameWarning("Missing " + typeof(SecretSceneContext).Name + " in scene!");
	}
}

public class SecretClientSceneContext : ClientSceneContext
{
    public override string LevelName { get { return "Secret"; } }

    SecretRules m_SecretRules;
    public SecretRules SecretRules
    {
        get
        {
            // An explicit cast, so a GameRules of another type throws InvalidCastException on
            // first access.
            if (m_SecretRules == null)
                m_SecretRules = (SecretRules)GameRules;
            return m_SecretRules;
        }
    }

    SecretNetworking m_SecretNetworking;
    public SecretNetworking Networking
    {
        get
        {
            // Cached the same way as SecretRules, with the same cast behavior on a wrong type.
            if (m_SecretNetworking == null)
                m_SecretNetworking = (SecretNetworking)LevelNetworking;
            return m_SecretNetworking;
        }
    }
}
}
