/*
 * Runs managed effects in named groups. Each group is a child GameObject of the FxManager
 * singleton and carries an FxCoroutainer that runs its effects as coroutines and tracks them.
 * SpawnFX creates the group on first use and stamps the group name and coroutainer onto the
 * effect. Its completion callback starts RemoveFX, which cleans up the effect and destroys the
 * group once none are left. StopFXGroup stops and cleans up every effect in a group at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FxCoroutainer : MonoBehaviour
{
    private List<IManagedFx> m_FxsPlaying = new List<IManagedFx>();

    public int FXsPlaying { get { return m_FxsPlaying.Count; } }

    public void RemoveFX(IManagedFx fx)
    {
        m_FxsPlaying.Remove(fx);
    }

    public IEnumerator CleanUp()
    {
        foreach (IManagedFx fx in m_FxsPlaying)
        {
            yield return StartCoroutine(fx.CleanUp());
        }
        // Uses a fresh list after every tracked effect's CleanUp has finished, which leaves the
        // group reporting zero playing.
        m_FxsPlaying = new List<IManagedFx>();
    }

    public Coroutine PlayFX(IManagedFx fx, fxCompleteCallback callback)
    {
        m_FxsPlaying.Add(fx);

        return StartCoroutine(fx.Play(callback));
    }
}

public class FxManager : MonoBehaviour
{
    #region Singleton pattern implementation
    private static FxManager m_instance = null;

    public static FxManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                // Creates the manager on first access. The constructor also registers any instance
                // Unity builds.
                m_instance = new GameObject("FxManager").AddComponent<FxManager>();
            }

            return m_instance;
        }
    }

    #endregion

    private IDictionary<string,GameObject> m_FxsList;

    public FxManager()
    {
        m_FxsList = new Dictionary<string,GameObject>();
        m_instance = this;
    }
        
    public Coroutine SpawnFX(IManagedFx fx, string group)
    {
        GameObject fxGroup = null;
        fx.Group = group;

        // Create a FX Group coroutainer for groups
        if (!m_FxsList.ContainsKey(group))
        {
            fxGroup = new GameObject();
            fxGroup.transform.parent = this.transform;
            fxGroup.transform.localPosition = Vector3.zero;
            fxGroup.name = "Fxgroup_" + group;
            fxGroup.AddComponent<FxCoroutainer>();
            m_FxsList.Add(group, fxGroup);
        }
        else
        {
            fxGroup = m_FxsList[group];
        }

        FxCoroutainer coroutainer = fxGroup.GetComponent<FxCoroutainer>();
        fx.Coroutainer = coroutainer;

        return coroutainer.PlayFX(fx, (completedFX) =>{
            FxCoroutainer fxCor = m_FxsList[completedFX.Group].GetComponent<FxCoroutainer>();
            // The removal runs on the group's own coroutainer, so StopFXGroup's StopAllCoroutines
            // also halts pending removals.
            fxCor.StartCoroutine(RemoveFX(completedFX)); });
    }

    public IEnumerator StopFXGroup(string group)
    {
        if (!m_FxsList.ContainsKey(group))
        {
            yield break;
        }

        // Stop All Coroutines in this group
        GameObject fxGroup = m_FxsList[group];
        FxCoroutainer cor = fxGroup.GetComponent<FxCoroutainer>();
        // Stops the Play coroutines of the group first, so their completion callbacks cannot start
        // while cleanup runs.
        cor.StopAllCoroutines();

        yield return null;

        // Clean up all playing Fx
        yield return cor.StartCoroutine(cor.CleanUp());
        yield return null;

        // Destory cors
        m_FxsList.Remove(group);
        Destroy(fxGroup);
    }

    public IEnumerator RemoveFX(IManagedFx fx)
    {
        GameObject fxObj = m_FxsList[fx.Group];
        FxCoroutainer cor = fxObj.GetComponent<FxCoroutainer>();

        cor.RemoveFX(fx);
        yield return cor.StartCoroutine(fx.CleanUp());

        yield return null;

        // An emptied group is removed from the map, and a later SpawnFX with the same name builds
        // it again.
        if (cor.FXsPlaying == 0) // If no FX is playing any more, Delete the coroutainer
        {
            m_FxsList.Remove(fx.Group);
            Destroy(fxObj);
        }
    }
}
