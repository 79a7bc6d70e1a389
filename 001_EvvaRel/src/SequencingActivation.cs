/*
 * Drives a timed on/off animation over an array of GameObjects, using one of twenty patterns
 * chosen in the Inspector. OnEnable turns the chosen enum value into a pattern number, works out
 * quarter, half and three-quarter counts from the array length, and starts the sequencingTimer
 * coroutine. That coroutine waits startDelay seconds. After that, once every 1/sequenceRate
 * seconds, it moves up to four shared index fields as the pattern requires and calls
 * SequenceObjects, which switches the indexed objects on or off and remembers which ones it lit.
 * OnDisable stops the coroutine, switches every object back on and drops the remembered
 * references, so enabling the component again starts the pattern over.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// All state lives in fields shared by the coroutine and SequenceObjects, and the index fields only
/// mean something for the pattern number chosen in OnEnable.
/// </summary>
public class SequencingActivation : MonoBehaviour {
    /// <summary>
    /// Objects the patterns step through, addressed by index from 0 to Length - 1. Every entry is
    /// dereferenced when it is switched, so entries must be assigned.
    /// </summary>
    public GameObject[] sequenceTheseObjects;
    /// <summary>
    /// Read only in OnEnable, so a change at run time takes effect only after the component is
    /// disabled and enabled again.
    /// </summary>
    public SequencePattern pattern;
    /// <summary>
    /// Steps per second. The coroutine waits 1 / sequenceRate seconds between steps, so 4 gives a
    /// step every 0.25 s. A value of zero gives an infinite interval, so no step runs.
    /// </summary>
    public float sequenceRate = 1.0f;
    /// <summary>
    /// Seconds to wait after enabling before the first step. The time left over from the frame that
    /// crosses it counts toward the first interval.
    /// </summary>
    public float startDelay;
    
    /// <summary>
    /// Pattern number from 1 to 20, following the enum's declaration order, and -1 until OnEnable
    /// sets it. Every branch in the coroutine and in SequenceObjects tests this number rather than
    /// the enum.
    /// </summary>
    int patternNum = -1;
    /// <summary>
    /// Array length cached in each OnEnable.
    /// </summary>
    int numberOfObjects = -1;
    /// <summary>
    /// Last indices SequenceObjects applied to the first and second object. The random patterns
    /// compare new draws against them to avoid repeats.
    /// </summary>
    int currentObjectNumOne = -1;
    int currentObjectNumTwo = -1;
    /// <summary>
    /// Indices the coroutine computes for the coming step and SequenceObjects reads. A pattern uses
    /// two or four of them, and the stepping patterns carry them from one step to the next, moving
    /// each by one.
    /// </summary>
    int nextObjectNumOne = -1;
    int nextObjectNumTwo = -1;
    int nextObjectNumThree = -1;
    int nextObjectNumFour = -1;
    /// <summary>
    /// Quarter, half and three-quarter counts of the array, set in OnEnable. They serve as starting
    /// offsets and as the number of objects the half-random patterns switch.
    /// </summary>
    int numHolderOne = -1;
    int numHolderTwo = -1;
    int numHolderThree = -1;
    /// <summary>
    /// Time accumulator shared by the start delay loop and the step loop. Only OnEnable resets it.
    /// </summary>
    float timeIncrement;
    /// <summary>
    /// True until the first step of a run, which places the indices at their starting spots instead
    /// of moving them.
    /// </summary>
    bool firstInSequence = true;
    /// <summary>
    /// Objects lit by the last step, kept so the next step can switch them off. Null means no step
    /// has lit one yet in this run.
    /// </summary>
    GameObject currentActiveObjectOne;
    GameObject currentActiveObjectTwo;
    GameObject currentActiveObjectThree;
    GameObject currentActiveObjectFour;

    /// <summary>
    /// Runs on each enable, so every enable resets the timer and restarts the pattern from its
    /// first step.
    /// </summary>
    void OnEnable () {
        //record the enum value passed from Inspector window
        switch (pattern) {
            case SequencePattern.SingleRandom:
                patternNum = 1;
                break;
            case SequencePattern.SingleLinear:
                patternNum = 2;
                break;
            case SequencePattern.SingleReverseLinear:
                patternNum = 3;
                break;
            case SequencePattern.SinglePursuit:
                patternNum = 4;
                break;
            case SequencePattern.SingleReversePursuit:
                patternNum = 5;
                break;
            case SequencePattern.SingleCrissCross:
                patternNum = 6;
                break;
            case SequencePattern.DoubleRandom:
                patternNum = 7;
                break;
            case SequencePattern.DoubleLinear:
                patternNum = 8;
                break;
            case SequencePattern.DoubleReverseLinear:
                patternNum = 9;
                break;
            case SequencePattern.DoublePursuit:
                patternNum = 10;
                break;
            case SequencePattern.DoubleReversePursuit:
                patternNum = 11;
                break;
            case SequencePattern.DoubleCrissCross:
                patternNum = 12;
                break;
            case SequencePattern.SnakeLinear:
                patternNum = 13;
                break;
            case SequencePattern.SnakeReverseLinear:
                patternNum = 14;
                break;
            case SequencePattern.SnakePursuit:
                patternNum = 15;
                break;
            case SequencePattern.SnakeReversePursuit:
                patternNum = 16;
                break;
            case SequencePattern.SnakeCrissCross:
                patternNum = 17;
                break;
            case SequencePattern.HalfRandomSingles:
                patternNum = 18;
                break;
            case SequencePattern.HalfRandomDoubles:
                patternNum = 19;
                break;
            case SequencePattern.HalfRandomQuarter:
                patternNum = 20;
                break;
        }
        
      	timeIncrement = 0.0f;
        firstInSequence = true;
        numberOfObjects = sequenceTheseObjects.Length;
        // The division is integer division done before rounding, so the result is truncated. For
        // example, 10 objects give 10 / 4 = 2, then 4 for the half count and 6 for three quarters;
        // fewer than 4 objects give 0 for all three.
        numHolderOne = Mathf.RoundToInt (numberOfObjects / 4);
        numHolderTwo = numHolderOne + numHolderOne;
        numHolderThree = numHolderOne + numHolderOne + numHolderOne;        
        // Starts the one coroutine that drives all stepping.
        StartCoroutine (sequencingTimer ());
    }
    
    void OnDisable () {
        // Stepping stops before the objects are restored, so no step runs after the restore.
        StopAllCoroutines ();

        //prepare to return objects to an active state for the next run through
        foreach (GameObject obj in sequenceTheseObjects) {
            // Patterns other than 18 to 20 switch every object off again when the coroutine
            // restarts.
            obj.SetActive (true);
        }
        
        // Clearing these references makes the next run take the first-call branches in
        // SequenceObjects, which only switch objects on.
        if (currentActiveObjectOne != null) {
            currentActiveObjectOne = null;
        }
        
        if (currentActiveObjectTwo != null) {
            currentActiveObjectTwo = null;
        }
        
        if (currentActiveObjectThree != null) {
            currentActiveObjectThree = null;
        }
        
        if (currentActiveObjectFour != null) {
            currentActiveObjectFour = null;
        }
    }
    
    /// <summary>
    /// Owns the timing. It prepares the objects, waits out startDelay, then on each frame runs as
    /// many steps as the elapsed time covers; each step updates the next-index fields and calls
    /// SequenceObjects.
    /// </summary>
    IEnumerator sequencingTimer () {
        // An empty array is reported to the console, and this component's coroutines are told to
        // stop.
        if (numberOfObjects < 1) {
            Debug.Log ("WARNING: There are no objects in the 'Sequence these objects' array.");
            StopAllCoroutines ();
        }
        
        //Deactivate all objects to set up appropriate patterns
        if (patternNum != 18 && patternNum != 19 && patternNum != 20) {
            foreach (GameObject obj in sequenceTheseObjects) {
                obj.SetActive (false);
            }
        }
        
        //Only start things going after "startDelay" seconds...
        while (true) {
            // Example: with startDelay 0.5 and frames of 0.3 s the total goes 0.3, then 0.6, so
            // the loop ends with 0.1 s already counted toward the first step.
            timeIncrement += Time.deltaTime;
            if (timeIncrement >= startDelay) {
                timeIncrement -= startDelay;
                break;
            }
            
            yield return null;
        }
        
        // Seconds per step, computed once after the delay, so changes to sequenceRate during a run
        // are not picked up.
        float cachedRate = 1.0f / sequenceRate;
        
        while (true) {
            timeIncrement += Time.deltaTime;
            
            // Catches up when a frame is longer than one interval: with 0.25 s steps and a 0.6 s
            // frame, two steps run and 0.1 s carries over. Only a pass that reaches the
            // subtraction at the bottom pays for an interval.
            while (timeIncrement >= cachedRate) {
                // Patterns 1 and 7 draw two random indices per step, and pattern 1 only applies
                // the first.
                if (patternNum == 1 || patternNum == 7) {
                    nextObjectNumOne = Random.Range (0, numberOfObjects);
                    nextObjectNumTwo = Random.Range (0, numberOfObjects);
                
                    //This ensures that a single object (or both) doesn't get pulled over and over
                    if ((patternNum == 7 && numberOfObjects < 3) || (nextObjectNumOne != currentObjectNumOne && nextObjectNumOne != currentObjectNumTwo && nextObjectNumTwo != currentObjectNumOne && nextObjectNumTwo != currentObjectNumTwo)) {
                        // A rejected draw uses continue, which skips the subtraction, so the same
                        // interval is retried with new draws in the same frame. Pattern 7 with
                        // fewer than three objects accepts any draw, since with two objects a new
                        // pair cannot avoid both current indices.
                        SequenceObjects ();
                    }
                    else {
                        continue;
                    }
                }
                else if (patternNum == 2 || patternNum == 4 || patternNum == 8 || patternNum == 13) { //single, double, and snake linear patterns
                    //This ensures that the indices never go outside the bounds of the array
                    if (nextObjectNumOne == numberOfObjects - 1) {
                        // An index on the last slot is set to -1 here so the increment below lands
                        // on 0: with 5 objects, 4 becomes -1 and then 0.
                        nextObjectNumOne -= numberOfObjects;
                    }
                
                    if (nextObjectNumTwo == numberOfObjects - 1) {
                        nextObjectNumTwo -= numberOfObjects;
                    }
                
                    // The first step puts One at 0. The second index goes to half the array for
                    // pursuit patterns 4 and 13 (4 for 8 objects), or next to One at 1 for the
                    // linear ones. The wrap checks above only matter from the second step on.
                    if (firstInSequence) {
                        nextObjectNumOne = 0;
                    
                        if (patternNum == 4 || patternNum == 13) { //pursuit pattern
                            // Integer division again, so 7 objects put the second index at 3.
                            nextObjectNumTwo = Mathf.RoundToInt (numberOfObjects / 2);
                        }
                        else { //linear pattern
                            nextObjectNumTwo = 1;
                        }
                        
                        firstInSequence = false;
                        SequenceObjects ();
                    }
                    else {
                        nextObjectNumOne++;
                        nextObjectNumTwo++;
                    
                        SequenceObjects ();
                    }
                }
                else if (patternNum == 3 || patternNum == 5 || patternNum == 9 || patternNum == 14) { //single, double, and snake reverse linear patterns
                    //This ensures that the indices never go outside the bounds of the array
                    if (nextObjectNumOne == 0) {
                        // Mirror of the forward wrap: index 0 becomes n here, so the decrement
                        // below lands on n - 1.
                        nextObjectNumOne += numberOfObjects;
                    }
                
                    if (nextObjectNumTwo == 0) {
                        nextObjectNumTwo += numberOfObjects;
                    }
                
                    // The reverse patterns start at the last object. The second index goes to half
                    // the array for 5 and 14, or one below One (n - 2) for 3 and 9.
                    if (firstInSequence) {
                        nextObjectNumOne = numberOfObjects - 1;
                    
                        if (patternNum == 5 || patternNum == 14) { //reverse pursuit pattern
                            nextObjectNumTwo = Mathf.RoundToInt (numberOfObjects / 2);
                        }                    
                        else { //reverse linear pattern
                            nextObjectNumTwo = numberOfObjects - 2;
                        }
                    
                        firstInSequence = false;
                        SequenceObjects ();
                    }
                    else {
                        nextObjectNumOne--;
                        nextObjectNumTwo--;
                    
                        SequenceObjects ();
                    }
                }
                else if (patternNum == 10 || patternNum == 15 || patternNum == 16) { //double and snake pursuits
                    // Patterns 10, 15 and 16 move four indices together. Pattern 16 moves them
                    // down and wraps at 0; the other two move them up and wrap at the last slot.
                    if (patternNum == 10 || patternNum == 15) { //double and snake pursuit patterns
                        //This ensures that the indices never go outside the bounds of the array
                        if (nextObjectNumOne == numberOfObjects - 1) {
                            nextObjectNumOne -= numberOfObjects;
                        }
                    
                        if (nextObjectNumThree == numberOfObjects - 1) {
                            nextObjectNumThree -= numberOfObjects;
                        }
                    
                        if (nextObjectNumTwo == numberOfObjects - 1) {
                            nextObjectNumTwo -= numberOfObjects;
                        }
                    
                        if (nextObjectNumFour == numberOfObjects - 1) {
                            nextObjectNumFour -= numberOfObjects;
                        }
                    }
                    else if (patternNum == 16) { //reverse snake pursuit pattern
                        //This ensures that the indices never go outside the bounds of the array
                        if (nextObjectNumOne == 0) {
                            nextObjectNumOne += numberOfObjects;
                        }

                        if (nextObjectNumThree == 0) {
                            nextObjectNumThree += numberOfObjects;
                        }
                    
                        if (nextObjectNumTwo == 0) {
                            nextObjectNumTwo += numberOfObjects;
                        }
                    
                        if (nextObjectNumFour == 0) {
                            nextObjectNumFour += numberOfObjects;
                        }
                    }
                
                    // Starting layout for 8 objects (quarters 2, 4, 6). Pattern 10 gives One 0,
                    // Three 1, Two 4, Four 5, two adjacent pairs half the array apart. Pattern 15
                    // gives One 0, Three 6, Two 4, Four 2. Pattern 16 gives One 0, Three 2, Two 4,
                    // Four 6.
                    if (firstInSequence) {
                        nextObjectNumOne = 0;
                    
                        if (patternNum == 15) {
                            nextObjectNumThree = numHolderThree;
                        }
                        else if (patternNum == 16) {
                            nextObjectNumThree = numHolderOne;
                        }
                        else {
                            nextObjectNumThree = 1;   
                        }
                    
                        nextObjectNumTwo = numHolderTwo;
                    
                        if (patternNum == 15) {
                            nextObjectNumFour = numHolderOne;
                        }
                        else if (patternNum == 16) {
                            nextObjectNumFour = numHolderThree;
                        }
                        else {
                            nextObjectNumFour = numHolderTwo + 1;    
                        }

                        firstInSequence = false;
                        SequenceObjects ();
                    }
                    else {
                        // After the first step all four indices move by one in the same direction,
                        // so the spacing set above holds for the whole run.
                        if (patternNum == 16) {
                            nextObjectNumOne--;
                            nextObjectNumTwo--;
                            nextObjectNumThree -= 1;
                            nextObjectNumFour -= 1;
                        }
                        else {
                            nextObjectNumOne++;
                            nextObjectNumTwo++;
                            nextObjectNumThree++;
                            nextObjectNumFour++;
                        }
                    
                        SequenceObjects ();
                    }
                }
                else if (patternNum == 11) { //reverse double pursuit
                    //This ensures that the indices never go outside the bounds of the array
                    if (nextObjectNumOne == 0) {
                        nextObjectNumOne += numberOfObjects;
                    }
                
                    if (nextObjectNumTwo == 0) {
                        nextObjectNumTwo += numberOfObjects;
                    }
                
                    if (nextObjectNumThree == 0) {
                        nextObjectNumThree += numberOfObjects;
                    }
                
                    if (nextObjectNumFour == 0) {
                        nextObjectNumFour += numberOfObjects;
                    }
                
                    // Pattern 11 starts at the top: with 8 objects, One is 7, Three 6, Two 4 and
                    // Four 3. The modulo keeps Four in range when the half count is 0; with 3
                    // objects, (0 - 1 + 3) % 3 gives 2.
                    if (firstInSequence) {
                        nextObjectNumOne = numberOfObjects - 1;
                        nextObjectNumThree = numberOfObjects - 2;
                        nextObjectNumTwo = numHolderTwo;
                        nextObjectNumFour = (numHolderTwo - 1 + numberOfObjects) % numberOfObjects;
                    
                        firstInSequence = false;
                        SequenceObjects ();
                    }
                    else {
                        nextObjectNumOne--;
                        nextObjectNumTwo--;
                        nextObjectNumThree--;
                        nextObjectNumFour--;

                        SequenceObjects ();
                    }
                }
                else if (patternNum == 6) { //single criss cross pattern
                    //This ensures that the indices never go outside the bounds of the array
                    if (nextObjectNumOne == numberOfObjects - 1) {
                        nextObjectNumOne -= numberOfObjects;
                    }
                
                    if (nextObjectNumTwo == 0) {
                        nextObjectNumTwo += numberOfObjects;
                    }
                
                    // One starts at 0 and climbs while Two starts at half the array and falls.
                    // With 8 objects the pairs run 0/4, 1/3, 2/2, 3/1, 4/0, then Two wraps to 7
                    // while One reaches 5.
                    if (firstInSequence) {
                        nextObjectNumOne = 0;
                        nextObjectNumTwo = numHolderTwo;
                    
                        firstInSequence = false;
                        SequenceObjects ();
                    }
                    else {
                        nextObjectNumOne++;
                        nextObjectNumTwo--;
                    
                        SequenceObjects ();
                    }
                }
                else if (patternNum == 12 || patternNum == 17) { //double and snake criss cross patterns
                    //This ensures that the indices never go outside the bounds of the array
                    if (nextObjectNumOne == numberOfObjects - 1) {
                        nextObjectNumOne -= numberOfObjects;
                    }
                
                    if (nextObjectNumTwo == 0) {
                        nextObjectNumTwo += numberOfObjects;
                    }
                
                    if (nextObjectNumThree == numberOfObjects - 1) {
                        nextObjectNumThree -= numberOfObjects;
                    }
                
                    if (nextObjectNumFour == 0) {
                        nextObjectNumFour += numberOfObjects;
                    }
                
                    if (firstInSequence) {
                        // For 8 objects, pattern 17 starts with One 0, Three 6, Two 4, Four 6.
                        // Pattern 12 starts with One 0, Three 1, Two 4, Four 3, using the same
                        // modulo guard as pattern 11.
                        if (patternNum == 17) {
                            nextObjectNumOne = 0;
                            nextObjectNumThree = numHolderThree;
                            nextObjectNumTwo = numHolderTwo;
                            nextObjectNumFour = numHolderThree;
                        }
                        else {
                            nextObjectNumOne = 0;
                            nextObjectNumThree = 1;
                            nextObjectNumTwo = numHolderTwo;
                            nextObjectNumFour = (numHolderTwo - 1 + numberOfObjects) % numberOfObjects;
                        }
                    
                        firstInSequence = false;
                        SequenceObjects ();
                    }
                    else {
                        // One and Three climb while Two and Four fall, so the two pairs pass
                        // through each other.
                        nextObjectNumOne++;
                        nextObjectNumTwo--;
                        nextObjectNumThree++;
                        nextObjectNumFour--;

                        SequenceObjects ();
                    }
                }
                else if (patternNum == 18 || patternNum == 19 || patternNum == 20) { //half all random sequences
                    if (firstInSequence) { //on the first run, deactivate half of the objects
                        int randNum = 0; //random number holder
                    
                        // Each pass switches off one object that is still on. A pick that is
                        // already off undoes the count with i--, so this loop switches off
                        // numHolderTwo distinct objects, for example 4 of 10.
                        for (int i = 0; i < numHolderTwo; i++) {
                            randNum = Random.Range (0, numberOfObjects);
                        
                            if (sequenceTheseObjects[randNum].activeSelf) {
                                sequenceTheseObjects [randNum].SetActive (false);
                            }
                            else {
                                i--;
                            }
                        }
                    
                        // The first step takes its four indices without checking their states,
                        // unlike later steps.
                        nextObjectNumOne = Random.Range (0, numberOfObjects);
                        nextObjectNumTwo = Random.Range (0, numberOfObjects);
                        nextObjectNumThree = Random.Range (0, numberOfObjects);
                        nextObjectNumFour = Random.Range (0, numberOfObjects);
                    
                        firstInSequence = false;
                        SequenceObjects ();
                    }
                    else {
                        nextObjectNumOne = Random.Range (0, numberOfObjects);
                        nextObjectNumTwo = Random.Range (0, numberOfObjects);
                        nextObjectNumThree = Random.Range (0, numberOfObjects);
                        nextObjectNumFour = Random.Range (0, numberOfObjects);

                        // For patterns 18 and 19, accept only two off objects (One, Two) and two on
                        // objects (Three, Four). SequenceObjects then turns One (and Two) on and
                        // Three (and Four) off. Pattern 20 does not use these indices.
                        if (patternNum == 20 || (!sequenceTheseObjects [nextObjectNumOne].activeSelf && !sequenceTheseObjects [nextObjectNumTwo].activeSelf && 
                            sequenceTheseObjects [nextObjectNumThree].activeSelf && sequenceTheseObjects [nextObjectNumFour].activeSelf)) {
                            SequenceObjects ();
                        }
                        else {
                            // Same retry as the random patterns: the interval stays owed and new
                            // indices are drawn until One and Two are inactive and Three and Four
                            // are active. With no objects turned off, the step is skipped.
                            if (numHolderTwo > 0) continue;
                        }
                    }
                }
                  
                // Reached only by a step that was applied or skipped. Paying one interval here is
                // what lets the inner loop end.
                timeIncrement -= cachedRate;
            }
            
            // Yields once per frame, so stepping follows Time.deltaTime.
            yield return null;
        }
    }
    
    /// <summary>
    /// Applies the step the coroutine just computed. Based on the pattern number, it switches the
    /// objects at the next-index fields on or off and updates the remembered objects and indices.
    /// Every index it reads must lie within the array.
    /// </summary>
    void SequenceObjects () {
        // Single-object patterns: the old object goes off and the new one comes on. On the first
        // call nothing is lit yet, so only the new object is switched on.
        if (patternNum == 1 || patternNum == 2 || patternNum == 3 || patternNum == 18) { //random, linear, and reverse-linear individual objects pattern
            if (currentActiveObjectOne != null) {
                // Pattern 18 swaps states instead: the chosen off object at One comes on and the
                // chosen on object at Three goes off, so this branch keeps the number of off
                // objects the same.
                if (patternNum == 18) {
                    currentActiveObjectOne = sequenceTheseObjects [nextObjectNumOne].gameObject;
                    currentActiveObjectOne.SetActive (true);
                    currentObjectNumOne = nextObjectNumOne;
                    sequenceTheseObjects[nextObjectNumThree].SetActive (false);
                }
                else {
                    currentActiveObjectOne.SetActive (false);
                    currentActiveObjectOne = sequenceTheseObjects [nextObjectNumOne].gameObject;
                    currentActiveObjectOne.SetActive (true);
                    currentObjectNumOne = nextObjectNumOne;
                }
            }
            else {
                currentActiveObjectOne = sequenceTheseObjects [nextObjectNumOne].gameObject;
                currentActiveObjectOne.SetActive (true);
            }
        }
        else if (patternNum == 4 || patternNum == 5 || patternNum == 6 || patternNum == 7 || patternNum == 19) { //pursuit, reverse pursuit, criss cross, double random pattern
            if (currentActiveObjectOne != null) {
                // Pattern 19 does the same swap as 18, here for One with Three and below for Two
                // with Four.
                if (patternNum == 19) {
                    currentActiveObjectOne = sequenceTheseObjects [nextObjectNumOne].gameObject;
                    currentActiveObjectOne.SetActive (true);
                    currentObjectNumOne = nextObjectNumOne;
                    sequenceTheseObjects[nextObjectNumThree].SetActive (false);
                }
                else {
                    currentActiveObjectOne.SetActive (false);
                    currentActiveObjectOne = sequenceTheseObjects [nextObjectNumOne].gameObject;
                    // Switching the new object off before on means that, if it was already lit
                    // (for instance when the two criss cross indices meet), its components still
                    // get OnDisable and OnEnable.
                    currentActiveObjectOne.SetActive (false);
                    currentActiveObjectOne.SetActive (true);
                    currentObjectNumOne = nextObjectNumOne;
                }
            }
            else {
                currentActiveObjectOne = sequenceTheseObjects [nextObjectNumOne].gameObject;
                currentActiveObjectOne.SetActive (true);
            }
        
            if (currentActiveObjectTwo != null) {
                if (patternNum == 19) {
                    currentActiveObjectTwo = sequenceTheseObjects [nextObjectNumTwo].gameObject;
                    currentActiveObjectTwo.SetActive (true);
                    currentObjectNumTwo = nextObjectNumTwo;
                    sequenceTheseObjects[nextObjectNumFour].SetActive (false);
                }
                else {
                    currentActiveObjectTwo.SetActive (false);
                    currentActiveObjectTwo = sequenceTheseObjects [nextObjectNumTwo].gameObject;
                    currentActiveObjectTwo.SetActive (false);
                    currentActiveObjectTwo.SetActive (true);
                    currentObjectNumTwo = nextObjectNumTwo;
                }
            }
            else {
                currentActiveObjectTwo = sequenceTheseObjects [nextObjectNumTwo].gameObject;
                currentActiveObjectTwo.SetActive (true);
            }
        }
        else if (patternNum == 8 || patternNum == 9) { //double linear patterns
            //turn off the 'current' objects
            if (currentActiveObjectOne != null) {
                currentActiveObjectOne.SetActive (false);
                currentActiveObjectOne = sequenceTheseObjects [nextObjectNumOne].gameObject;
                currentActiveObjectOne.SetActive (true);
                currentObjectNumOne = nextObjectNumOne;
            }
            else {
                currentActiveObjectOne = sequenceTheseObjects [nextObjectNumOne].gameObject;
                currentActiveObjectOne.SetActive (true);
            }
        
            // Two is not switched off before it moves. In the double linear patterns it sits one
            // step ahead of One, so the next step's One lands on the old Two and switches it off a
            // step later. With 5 objects the lit pair goes 0/1, then 1/2, then 2/3.
            if (currentActiveObjectTwo != null) {
                currentActiveObjectTwo = sequenceTheseObjects [nextObjectNumTwo].gameObject;
                currentActiveObjectTwo.SetActive (true);
                currentObjectNumTwo = nextObjectNumTwo;
            }
            else {
                currentActiveObjectTwo = sequenceTheseObjects [nextObjectNumTwo].gameObject;
                currentActiveObjectTwo.SetActive (true);
            }
        }              
        else if (patternNum == 10 || patternNum == 11 || patternNum == 12) { //double pursuit, reverser pursuit, criss cross patterns
            // Four objects stay lit. For 8 objects in pattern 10, step one lights 0, 1, 4 and 5;
            // step two lights 2 and 6 and turns 0 and 4 off, leaving 1, 2, 5 and 6.
            if (currentActiveObjectOne != null) {
                //pre-set the 'next' objects to off to stop seeing them pop in and out from the point of view of the pursuing spheres
                currentActiveObjectThree = sequenceTheseObjects [nextObjectNumThree].gameObject;
                currentActiveObjectThree.SetActive (false);
                currentActiveObjectThree.SetActive (true);
            
                //turn off the 'current' objects
                currentActiveObjectOne.SetActive (false);
                currentActiveObjectOne = sequenceTheseObjects [nextObjectNumOne].gameObject;
                currentActiveObjectOne.SetActive (true);
                currentObjectNumOne = nextObjectNumOne;
            }
            else {
                currentActiveObjectOne = sequenceTheseObjects [nextObjectNumOne].gameObject;
                currentActiveObjectOne.SetActive (true);
                
                currentActiveObjectThree = sequenceTheseObjects [nextObjectNumThree].gameObject;
                currentActiveObjectThree.SetActive (true);
            }
                
            if (currentActiveObjectTwo != null) {
                //pre-set the 'next' objects to off to stop seeing them pop in and out from the point of view of the pursuing spheres
                currentActiveObjectFour = sequenceTheseObjects [nextObjectNumFour].gameObject;
                currentActiveObjectFour.SetActive (false);
                currentActiveObjectFour.SetActive (true);
                    
                //turn off the 'current' objects
                currentActiveObjectTwo.SetActive (false);
                currentActiveObjectTwo = sequenceTheseObjects [nextObjectNumTwo].gameObject;
                currentActiveObjectTwo.SetActive (true);
                currentObjectNumTwo = nextObjectNumTwo;
            }
            else {
                currentActiveObjectTwo = sequenceTheseObjects [nextObjectNumTwo].gameObject;
                currentActiveObjectTwo.SetActive (true);
                
                currentActiveObjectFour = sequenceTheseObjects [nextObjectNumFour].gameObject;
                currentActiveObjectFour.SetActive (true);
            }
        }
        else if (patternNum == 13 || patternNum == 14) { //snake linear and reverse linear patterns
            // Snake patterns light the head at One and switch off the tail at Two, which starts
            // half the array away, so the lit band grows until the tail reaches it. With 8
            // objects, steps one to four light 0 to 3, and step five lights 4 and turns 0 off.
            currentActiveObjectOne = sequenceTheseObjects [nextObjectNumOne].gameObject;
            currentActiveObjectOne.SetActive (true);
            currentObjectNumOne = nextObjectNumOne;

            currentActiveObjectTwo = sequenceTheseObjects [nextObjectNumTwo].gameObject;
            currentActiveObjectTwo.SetActive (false);
            currentObjectNumTwo = nextObjectNumTwo;
        }
        else if (patternNum == 15 || patternNum == 16 || patternNum == 17) { //snake pursuit, reverse, and criss cross patterns
            // Patterns 15 to 17 light One and Two and switch off Three and Four.
            currentActiveObjectOne = sequenceTheseObjects [nextObjectNumOne].gameObject;
            currentActiveObjectTwo = sequenceTheseObjects [nextObjectNumTwo].gameObject;
            
            if (nextObjectNumOne == nextObjectNumTwo) { //don't turn off the objects on the first run through each time the object array starts over
                
            }
            else {
                // When the two indices differ, each object is cycled off and on. When they
                // coincide the off step is skipped, and the shared object is only switched on.
                currentActiveObjectOne.SetActive (false);
                currentActiveObjectTwo.SetActive (false);
            }
            
            currentActiveObjectOne.SetActive (true);
            currentObjectNumOne = nextObjectNumOne;
            
            currentActiveObjectTwo.SetActive (true);
            currentObjectNumTwo = nextObjectNumTwo;
            
            // Pattern 17 spares Three while it lies between Two and Four, and spares Four while it
            // lies between Three and One. In the starting layout for 8 objects (One 0, Three 6,
            // Two 4, Four 6), Three is spared and object 6 is switched off through Four.
            if (patternNum == 17) {
                if (nextObjectNumThree >= nextObjectNumTwo && nextObjectNumThree <= nextObjectNumFour) {
                    
                }
                else {
                    currentActiveObjectThree = sequenceTheseObjects [nextObjectNumThree].gameObject;
                    currentActiveObjectThree.SetActive (false);
                }

                if (nextObjectNumFour <= nextObjectNumOne && nextObjectNumFour >= nextObjectNumThree) {
                    
                }
                else {
                    currentActiveObjectFour = sequenceTheseObjects [nextObjectNumFour].gameObject;
                    currentActiveObjectFour.SetActive (false);
                }
            }
            else {
                // In patterns 15 and 16, Three and Four sit a quarter of the array behind the
                // heads (6 behind 0 and 2 behind 4 for 8 objects in pattern 15), so each head
                // leaves a lit run a quarter long.
                currentActiveObjectThree = sequenceTheseObjects [nextObjectNumThree].gameObject;
                currentActiveObjectThree.SetActive (false);
            
                currentActiveObjectFour = sequenceTheseObjects [nextObjectNumFour].gameObject;
                currentActiveObjectFour.SetActive (false);
            }
            
        }
        else if (patternNum == 20) { //half all random quarters
            // Pattern 20 makes n attempts. Each draws one object to switch off if it is on and one
            // to switch on if it is off, with separate caps of numHolderOne. With 8 objects, up to
            // 2 go off and up to 2 come on. Missed draws mean fewer may change, and an object
            // switched off in one attempt can be drawn again and switched back on.
            int randNum1; //random number holder
            int randNum2; //random number holder
            int counter1 = 0;
            int counter2 = 0;
            
            //try to deactivate and activate up to numHolderOne objects each
            for (int i = 0; i < numberOfObjects; i++) {
                randNum1 = Random.Range (0, numberOfObjects);
                            
                if (sequenceTheseObjects [randNum1].activeSelf && counter2 < numHolderOne) {
                    sequenceTheseObjects [randNum1].SetActive (false);
                    counter2++;
                }
               
                randNum2 = Random.Range (0, numberOfObjects);
                            
                if (!sequenceTheseObjects [randNum2].activeSelf && counter1 < numHolderOne) {
                    sequenceTheseObjects[randNum2].SetActive (true);
                    counter1++;
                }
            }
        }
    }

    /// <summary>
    /// Inspector choices whose declaration order matches patternNum 1 to 20 in OnEnable, so an
    /// added or reordered value needs a matching case there.
    /// </summary>
    public enum SequencePattern {
        SingleRandom,
        SingleLinear,
        SingleReverseLinear,
        SinglePursuit,
        SingleReversePursuit,
        SingleCrissCross,
        DoubleRandom,
        DoubleLinear,
        DoubleReverseLinear,
        DoublePursuit,
        DoubleReversePursuit,
        DoubleCrissCross,
        SnakeLinear,
        SnakeReverseLinear,
        SnakePursuit,
        SnakeReversePursuit,
        SnakeCrissCross,
        HalfRandomSingles,
        HalfRandomDoubles,
        HalfRandomQuarter
    };
}
