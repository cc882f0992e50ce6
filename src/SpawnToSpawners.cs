/*
 * Passes spawn requests on to a list of other spawn managers. Init is forwarded to each assigned
 * manager, and the index picks which manager supplies a point. The parameterless call always uses
 * the first manager.
 */
using UnityEngine;

public class SpawnToSpawners : SpawnManager
{
    [SerializeField] SpawnManager[] m_SpawnManagers;

    public override void Init(int numberOfItems)
    {
        base.Init(numberOfItems);
    
		foreach (var m in m_SpawnManagers)
		{
			// Unity's implicit bool check skips unassigned or destroyed entries.
			if (m)
			{
				m.Init(numberOfItems);
			}
		}
    }

    public override Transform GetNextSpawnPoint()
    {
        return GetNextSpawnPoint(0);
    }

    public override Transform GetNextSpawnPoint(int index)
    {
        if (index < 0 || index >= m_SpawnManagers.Length)
        {
            // Unlike the random child-point spawner, a bad index throws here instead of falling
            // back to 0.
            throw new System.Exception("Index " + index + " not valid! Only " + m_SpawnManagers.Length + " SpawnMangers exists");
        }

        var manager = m_SpawnManagers[index];
        // The chosen manager then applies its own selection rule.
        return manager.GetNextSpawnPoint();
    }

    /// <summary>
    /// Empty, so calling Reset here does not reset the inner managers.
    /// </summary>
    public override void Reset()
    {
    }
}
