/*
 * Moves rhythm notes along spline rails in step with an AudioSource's sample position, and settles
 * each note as tapped or missed. SetupPaths must run first: it loads three per-rail lists of note
 * times from the song text, builds one spline and one note queue per path, and subscribes the miss
 * handler. ShootNotes then polls the lists every frame and starts a NewShootNote coroutine for
 * each due note; that coroutine moves, turns and times its note. RemoveNote is the tap side and
 * takes a rail's head note only while it is in its tap window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace EvvaRel.Games.VALRALIN
{
    public struct TapTapEvent
    {
        public int samplePointA;
        public int samplePointB;

        public TapTapEvent(int a, int b)
        {
            samplePointA = a;
            samplePointB = b;
        }
    }

	public class TapTapNotes : MonoBehaviour 
	{
        List<GoSpline> GoSplines = new List<GoSpline>();
        /// <summary>
        /// Samples of playback per whole unit of rail value; also how far ahead of playback a note
        /// is spawned.
        /// </summary>
        const int RAIL_RANGE = 70000;

        public delegate void MissDelegate(int rail);
        public event MissDelegate MD;

        AudioSource AudioListener;
        /// <summary>
        /// FIFO of live notes per rail in spawn order; the same index selects GoSplines and lines,
        /// so paths needs at least three entries for the three parsed lines.
        /// </summary>
        List<Queue<GameObject>> Rails = new List<Queue<GameObject>>();

        List<List<TapTapEvent>> lines = new List<List<TapTapEvent>>();

        public void SetupPaths(List<GameObject> paths, MissDelegate md, TextAsset songTxt)
        {
            MGMDDDataParser data = new MGMDDDataParser();
            data.ParseSongFile(songTxt);

            lines.Add(data.line0);
            lines.Add(data.line1);
            lines.Add(data.line2);

            // Adds rather than replaces, so each call subscribes one more handler.
            MD += md;

            // build rails
            for (int i = 0; i < paths.Count; i++)
                Rails.Add(new Queue<GameObject>());

            // build paths
            foreach (GameObject path in paths)
                GoSplines.Add(new GoSpline(path.GetComponent<SplineCurveCatmullRom>().GetSplinePointList(), false));

            foreach (GoSpline gospline in GoSplines)
                gospline.buildPath();
        }

        public IEnumerator ShootNotes(AudioSource audio, GameObject theNote, int songLevel, Transform parent)
        {
            AudioListener = audio;

            while(true)
            {
                for(int i = 0; i < lines.Count; i++)
                {
                    // Only the head of each list is checked, so at most one note per rail starts
                    // per frame, and a list must be in rising samplePointA order or later notes
                    // wait behind an early one.
                    if(lines[i].Count > 0 && lines[i][0].samplePointA < AudioListener.timeSamples + RAIL_RANGE)
                    {
                        StartCoroutine(NewShootNote(i, theNote, lines[i][0].samplePointA, parent));
                        lines[i].Remove(lines[i][0]);                            
                    }
                }   
                
                yield return new WaitForEndOfFrame();
            }
        }

        public IEnumerator NewShootNote(int line, GameObject theNote, int timeSample, Transform parent)
        {
            GameObject targetNote = Instantiate(theNote);
            targetNote.transform.parent = parent;
            targetNote.AddComponent<ANote>();

            ANote aNote = targetNote.GetComponent<ANote>();

            Rails[line].Enqueue(targetNote);

            // Tangents are forward differences over 0.005 of rail value in the x-z plane, stored
            // as (dx, dz, 0), so the 2D math below reads z from .y.
            Vector3 previousVector = new Vector3();
            Vector3 currentVector = new Vector3();

            aNote.timeSamplePlace = timeSample;

            aNote.OnRail = line;

            bool awaitingTappable = true;

            // get the initial rotation vectors
            previousVector = new Vector3(GoSplines[line].getPointOnPath(aNote.RailValue + 0.005f).x - GoSplines[line].getPointOnPath(aNote.RailValue).x ,
                GoSplines[line].getPointOnPath(aNote.RailValue + 0.005f).z - GoSplines[line].getPointOnPath(aNote.RailValue).z);

            while (aNote != null)
            {
                // Rail value is 0.86 when playback reaches the note's time. Example: 70000 samples
                // before it is -0.14; 4620 samples before it reaches 0.794 (tappable); 6300 after
                // it reaches 0.95 (missed); 9800 after it reaches 1 (destroyed).
                aNote.RailValue = (AudioListener.timeSamples - (float)aNote.timeSamplePlace) / RAIL_RANGE + .86f;
                targetNote.transform.position = GoSplines[line].getPointOnPath(aNote.RailValue);

                // rotate per frame
                if(aNote.RailValue + 0.005f < 1)
                {
                    currentVector = new Vector3(GoSplines[line].getPointOnPath(aNote.RailValue + 0.005f).x - GoSplines[line].getPointOnPath(aNote.RailValue).x
                                                ,GoSplines[line].getPointOnPath(aNote.RailValue + 0.005f).z - GoSplines[line].getPointOnPath(aNote.RailValue).z);

                    // Cosine of the turn from the previous to the current tangent: dot product
                    // over the product of their lengths.
                    float theta = (previousVector.x * currentVector.x + previousVector.y * currentVector.y) / ((Mathf.Sqrt((previousVector.x * previousVector.x) + (previousVector.y * previousVector.y)) * Mathf.Sqrt((currentVector.x * currentVector.x) + (currentVector.y * currentVector.y))));
                
                    // Acos gives radians; this converts to degrees, and the result is unsigned, so
                    // its sign is taken from the turn direction below.
                    theta = (Mathf.Acos(theta) / Mathf.PI) * 180;
                    
                    // A zero-length tangent or rounding past 1 makes Acos return NaN; float.Equals
                    // treats NaN as equal to itself, so the note simply does not turn that frame.
                    if(theta.Equals(float.NaN))
                        theta = 0;

                    // The sign of the 2D cross product gives the turn direction, so clockwise
                    // turns get a negative angle before the yaw about Y.
                    if((previousVector.x * currentVector.y - previousVector.y * currentVector.x) < 0)
                        theta = -theta;
                    
                    targetNote.transform.Rotate(new Vector3(0,-theta,0));
                }

                // sets ready-to-be-tapped flag
                if(aNote.RailValue >= 0.794 && awaitingTappable)
                {
                    awaitingTappable = false;
                    aNote.CanBeTapped = true;
                }

                // A note that is still tappable at 0.95 leaves its queue and raises MD with its
                // rail; a tapped note already has CanBeTapped false and is skipped.
                if(aNote.RailValue >= 0.95 && aNote.HasBeenTapped == false && aNote.CanBeTapped == true)
                {
                    Rails[line].Dequeue();
                    MD(aNote.OnRail);
                    aNote.CanBeTapped = false;
                }

                // Tapped notes are only hidden by RemoveNote, so they keep moving here until this
                // point destroys them.
                if(aNote.RailValue >= 1)
                {
                    Destroy(targetNote);
                    break;
                }
              
                // Near the rail's end the tangent is not recomputed, so previous and current stay
                // equal and no further turn is applied.
                previousVector = currentVector;
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Returns the head note's RailValue (between 0.794 and 0.95) as energy when it is in its
        /// tap window, and hides and dequeues it; otherwise returns 0 and leaves the queue as it
        /// is.
        /// </summary>
        public float RemoveNote(int Line)
        {               
            float newEnergy = 0f;
            Queue<GameObject> rail = Rails[Line];
  
            if(rail.Count > 0)
            {
                int count = rail.Count;
                GameObject noteToRemove = rail.Peek();
                ANote anote = noteToRemove.GetComponent<ANote>();
  
                if(count > 0 && anote.CanBeTapped == true)
                {
                    anote.HasBeenTapped = true;
                    anote.CanBeTapped = false;              
                    newEnergy = anote.RailValue;
                    Rails[Line].Peek().SetActive(false);
                    Rails[Line].Dequeue();
                }
            }

            return newEnergy;
        }
    }
}
