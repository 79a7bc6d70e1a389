/*
 * Runs in the editor as well as in play mode, keeping howMany placeholder objects under this
 * object, each holding one copy of duplicateMe. Update adds or removes one placeholder per frame
 * until countHolder matches howMany. objectList and countHolder are serialized so the placeholders
 * are remembered across reloads; OnDisable destroys each placeholder's copy, OnEnable puts a fresh
 * copy under any empty placeholder, and gizmos link each placeholder to this object.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class EffectsObjectDuplicator : MonoBehaviour {

    public GameObject duplicateMe;
    [SerializeField] private List<GameObject> objectList = new List<GameObject>();

    [Range (0, 15)]
    public int howMany;
    [SerializeField] private int countHolder;
    private int lastObjNum = -1;
    private GameObject objToBeCleared;

    int randPlacementX, randPlacementY;

    void OnEnable(){
        // On enable a fresh copy goes under each placeholder that has none, to replace the child that
        // OnDisable destroys; placeholders loaded with the scene or copied with this object keep theirs.
        if (objectList.Count > 0) {
            foreach (var item in objectList) {
                if (item.transform.childCount > 0) continue;
                GameObject dup = Instantiate(duplicateMe);
                dup.SetActive(false);
                dup.transform.parent = item.transform;
                dup.transform.localPosition = Vector3.zero;
                dup.SetActive(true);
                }
        }
    }
		
    void OnDisable()
    {
        foreach (var item in objectList) {
            // Takes each placeholder to have at least one child; only its first child is
            // destroyed.
            DestroyImmediate(item.transform.GetChild(0).gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // A new placeholder goes at random local x and y from -100 to 99 with z 0; its copy is
        // kept inactive while it is parented and placed, then activated.
        if(howMany > countHolder)
            {
                randPlacementX = UnityEngine.Random.Range(-100, 100);
                randPlacementY = UnityEngine.Random.Range(-100, 100);

                countHolder++;
                GameObject newElement = new GameObject();
                objectList.Add(newElement);

                newElement.name = "ObjectPlacer " + countHolder;
                newElement.transform.parent = transform;
                newElement.transform.localPosition = new Vector3(randPlacementX, randPlacementY, 0);

                GameObject dup = Instantiate(duplicateMe);
                dup.SetActive(false);
                dup.transform.parent = newElement.transform;
                // This sets the local position, so the copy sits onto its placeholder.
                dup.transform.localPosition = Vector3.zero;
                dup.SetActive(true);
            } 

            else if (howMany < countHolder)
            {
                // Removes the last placeholder together with its copy at once with
                // DestroyImmediate, which edit mode requires since Destroy cannot be called there.
                lastObjNum = objectList.Count - 1;

                if (lastObjNum > -1){
                    objToBeCleared = objectList[lastObjNum].gameObject;
                    objectList.RemoveAt(lastObjNum);

                    countHolder--;
                    DestroyImmediate(objToBeCleared);
                }
            }
    }


    /// <summary>
    /// Draws a red sphere of radius 3 at this object and, for each placeholder, a red line back to
    /// it and a cyan sphere of radius 5.
    /// </summary>
    void OnDrawGizmos () {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(transform.position, 3);

        if (objectList.Count > 0) {
            foreach (var item in objectList) {
                Gizmos.color = Color.red;
                Gizmos.DrawLine(item.transform.position, transform.position);
                Gizmos.color = Color.cyan;
                Gizmos.DrawSphere(item.transform.position, 5);
            }
        }
    }
}
