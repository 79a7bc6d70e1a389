/*
 * Keeps a chosen number of copies of duplicateMe (or empty objects) under a holder named after
 * this object, and stores their local positions in vecList. Once Start has run, every Update finds
 * or creates a shared "ObjectHolder" and this object's holder, and keeps the holder on this
 * object's position. In edit mode the holder is parented to this object, and the copy count steps
 * one per frame toward howMany, adding a copy at a random spot or removing the last one. Out of
 * edit mode the holder moves under ObjectHolder, howMany follows vecList, and copies are rebuilt
 * from vecList when the holder is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectsDuplicator : MonoBehaviour {

    public GameObject duplicateMe;
    /// <summary>
    /// Spawned copies in creation order; index i matches vecList[i], which the removal step relies
    /// on when it drops the same index from both lists.
    /// </summary>
    private List<GameObject> objectList = new List<GameObject>();
    /// <summary>
    /// Local positions of the copies under the holder; out of edit mode this sets howMany and is
    /// the source for rebuilding the copies.
    /// </summary>
    public List<Vector3> vecList = new List<Vector3>();

    /// <summary>
    /// Target count, 0 to 15 in the inspector; Update moves the real count toward it by one copy
    /// per frame.
    /// </summary>
    [Range (0, 15)]
    public int howMany;
    /// <summary>
    /// Number of copies counted as made; compared with howMany to decide whether to add or remove
    /// one.
    /// </summary>
    private int countHolder;
    private int lastObjNum = -1;
    private GameObject objToBeCleared;
    public bool editMode = true;
    /// <summary>
    /// Cleared on every edit-mode frame, so the first frame out of edit mode sees it false and
    /// copies the current positions into vecList.
    /// </summary>
    private bool saved = true;

    private int randPlacementX, randPlacementY;
    private bool started;
    private GameObject duplicatorObjHolder;
    private GameObject objHolder;

    // Use this for initialization
    void Start()
    {
        started = true;
    }

    /// <summary>
    /// If a holder named for this object is already in the scene, resets to edit mode with empty
    /// lists and zero counts, and destroys the holder this component has cached.
    /// </summary>
    void OnEnable() {
        // If instances capped, rip it out
        if (GameObject.Find("DuplicatorObjHolder" + this.gameObject.name) != null) {
            editMode = true;
            objectList.Clear();
            vecList.Clear();
            howMany = 0;
            countHolder = 0;
            lastObjNum = -1;
            saved = true;
            Destroy(duplicatorObjHolder);
        }
    }

    void OnDisable()
    {
        // Records howMany as the count, so the next Update finds no difference to make up unless
        // OnEnable resets both.
        countHolder = howMany;

        if (editMode){
        }
        else {
            // Out of edit mode the copies go with their holder; Update then creates a new holder
            // and, finding it empty, rebuilds the copies from vecList.
            objectList.Clear();
            Destroy(duplicatorObjHolder);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Start pertinent
        if (started) {

            // Keeps the holder on this object's position, since out of edit mode it is parented
            // under ObjectHolder and would not follow this object.
            if (duplicatorObjHolder != null){
                if (duplicatorObjHolder.transform.position != this.transform.position) {
                    duplicatorObjHolder.transform.position = this.transform.position;
                }
            }
            else {


                // Looks up the shared ObjectHolder and then "DuplicatorObjHolder" plus this
                // object's name before creating either, so holders already in the scene are
                // reused.
                if (GameObject.Find("ObjectHolder") != null) {
                    objHolder = GameObject.Find("ObjectHolder");
                }
                else {
                    objHolder = new GameObject();
                    objHolder.name = "ObjectHolder";
                    objHolder.transform.localPosition = Vector3.zero;
                }

                if (GameObject.Find("DuplicatorObjHolder" + this.gameObject.name) != null) {
                    duplicatorObjHolder = GameObject.Find("DuplicatorObjHolder" + this.gameObject.name);
                }
                else {
                    duplicatorObjHolder = new GameObject();
                    duplicatorObjHolder.name = "DuplicatorObjHolder" + this.gameObject.name;
                }

                if (editMode) {
                    duplicatorObjHolder.transform.parent = this.transform;
                }
                else {
                    duplicatorObjHolder.transform.parent = objHolder.transform;
                }

                duplicatorObjHolder.transform.position = this.transform.position;
                duplicatorObjHolder.transform.localScale = Vector3.one;

            }

            // Clearing saved here makes the first frame after leaving edit mode take a snapshot of
            // positions; the holder stays under this object so the copies move with it.
            if (editMode){
                if (saved) {
                    saved = false;
                }

                duplicatorObjHolder.transform.parent = this.transform;
            }
            else {
                // Out of edit mode vecList decides the count: four stored positions give howMany
                // 4.
                howMany = vecList.Count;

                    // If no instances exist, reload vecList positions
                    if (duplicatorObjHolder.transform.childCount == 0){
                        // Clear instance list
                        objectList.Clear();
                        // Rebuilds one copy per stored position, from duplicateMe if set or as an
                        // empty object otherwise; countHolder is then set to howMany so the count
                        // step below adds nothing extra.
                        if (duplicateMe != null) {
                            foreach (var item in vecList) {
                            GameObject dup = Instantiate(duplicateMe);
                            objectList.Add(dup);
                            dup.name = "ObjectPlacer";

                            dup.transform.parent = duplicatorObjHolder.transform;
                            dup.transform.localPosition = item;
                            }
                        }
                        else {
                            foreach (var item in vecList) {
                            GameObject dup = new GameObject();
                            objectList.Add(dup);
                            dup.name = "ObjectPlacer";

                            dup.transform.parent = duplicatorObjHolder.transform;
                            dup.transform.localPosition = item;
                            }
                        }
                        

                        // Reset count holder
                        countHolder = howMany;
                }

                // Overwrites vecList with the copies' current local positions, so copies moved by
                // hand in edit mode keep their new places.
                if (!saved) {
                    vecList.Clear();
                    foreach (var item in objectList) {
                    vecList.Add(item.transform.localPosition);
                    }
                    countHolder = howMany;
                    saved = true;
                }

                duplicatorObjHolder.transform.parent = objHolder.transform;
            }
                

            // Adds one copy per frame at a random local spot with x and y from -350 to 349 (the
            // int Random.Range excludes the maximum) and z 0, named by its new count, so the third
            // becomes "ObjectPlacer 3".
            if (howMany > countHolder)
            {

                if (duplicateMe != null) {
                    randPlacementX = UnityEngine.Random.Range(-350, 350);
                    randPlacementY = UnityEngine.Random.Range(-350, 350);
                    
                    countHolder++;
                    GameObject newElement = Instantiate(duplicateMe);
                    objectList.Add(newElement);

                    newElement.name = "ObjectPlacer " + countHolder;
                    newElement.transform.parent = duplicatorObjHolder.transform;
                    newElement.transform.localPosition = new Vector3(randPlacementX, randPlacementY, 0);

                    vecList.Add(newElement.transform.localPosition);
                }
                else {
                    randPlacementX = UnityEngine.Random.Range(-350, 350);
                    randPlacementY = UnityEngine.Random.Range(-350, 350);

                    countHolder++;
                    GameObject newElement = new GameObject();
                    objectList.Add(newElement);

                    newElement.name = "ObjectPlacer " + countHolder;
                    newElement.transform.parent = duplicatorObjHolder.transform;
                    newElement.transform.localPosition = new Vector3(randPlacementX, randPlacementY, 0);

                    vecList.Add(newElement.transform.localPosition);
                }
            } 

            else if (howMany < countHolder)
            {
                // Removes one copy per frame from the end of both lists; when the lists are empty
                // nothing changes and countHolder stays above howMany.
                lastObjNum = objectList.Count - 1;

                if (lastObjNum > -1){
                    objToBeCleared = objectList[lastObjNum].gameObject;
                    objectList.RemoveAt(lastObjNum);
                    vecList.RemoveAt(lastObjNum);

                    countHolder--;
                    Destroy(objToBeCleared);
                }
            }
        }
    }
}
