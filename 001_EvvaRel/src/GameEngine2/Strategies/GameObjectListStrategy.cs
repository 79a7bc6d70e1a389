using System.Diagnostics;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace GameEngine2.Strategies {
    /// <summary>
    /// Drives a list of scene objects from string parameters. Each public operation resets
    /// StartingIndex and EndingIndex, so the range is shared state and is overwritten by the next
    /// call.
    /// </summary>
    public class GameObjectListStrategy : AGameObjectListStrategy {
        protected int startingIndex = 0;
        protected int endingIndex = 0;
        protected Coroutine DoFlashReference = null;

        protected List<GameObject> gameObjects = new List<GameObject>();
        public GameObjectListStrategy() {
        }//constructor

        /// <summary>
        /// Scale parser: one value sets both x and y, so "2" gives (2,2,default z). With "2,3", y
        /// becomes 3. z changes only when a third value is given.
        /// </summary>
        protected Vector3 parseVector3Scale(string valueToParse,Vector3 defaultValues) {
            Vector3 retValue = defaultValues;
            string[] args;
            args = valueToParse.Split(',');
            if (args.Length > 0) {
                retValue.x = float.Parse(args[0], CultureInfo.InvariantCulture);
                retValue.y = float.Parse(args[0], CultureInfo.InvariantCulture);
            }//if (args.Length > 0)
            if (args.Length > 1) {
                retValue.y = float.Parse(args[1], CultureInfo.InvariantCulture);
            }//if (args.Length > 1)
            if (args.Length > 2) {
                retValue.z = float.Parse(args[2], CultureInfo.InvariantCulture);
            }//if (args.Length > 2)
            
            return retValue;
        }//parseVector3Scale

        /// <summary>
        /// Each comma-separated value overrides one axis in order. Axes that are not given keep the
        /// default, so "5" on a zero default gives (5,0,0). Non-numeric text makes float.Parse
        /// throw.
        /// </summary>
        protected Vector3 parseVector3(string valueToParse,Vector3 defaultValues) {
            Vector3 retValue = defaultValues;
            string[] args;
            args = valueToParse.Split(',');
            if (args.Length > 0) {
                retValue.x = float.Parse(args[0], CultureInfo.InvariantCulture);
            }//if (args.Length > 0)
            if (args.Length > 1) {
                retValue.y = float.Parse(args[1], CultureInfo.InvariantCulture);
            }//if (args.Length > 1)
            if (args.Length > 2) {
                retValue.z = float.Parse(args[2], CultureInfo.InvariantCulture);
            }//if (args.Length > 2)

            return retValue;
        }//parseVector3

        #region AGameObjectListStrategy
        public override List<GameObject> GameObjects {
            set {
                this.gameObjects = value;
            }//set
            get {
                return this.gameObjects;
            }//get

        }//public List<GameObject> gameObjects

        /// <summary>
        /// Clamped to 0..Count-1, which depends on GameObjects being assigned first. With an empty
        /// list the upper clamp yields -1.
        /// </summary>
        public override int StartingIndex {
            set {
                startingIndex = value;
                startingIndex = (startingIndex < 0) ? 0 : startingIndex;
                startingIndex = (startingIndex > (GameObjects.Count - 1)) ? (GameObjects.Count - 1) : startingIndex;
            }//set
            get {
                return startingIndex;
            }//get
        }//startingIndex

        /// <summary>
        /// Clamped between StartingIndex and Count-1, so StartingIndex must be set first. Callers
        /// set them in that order.
        /// </summary>
        public override int EndingIndex {
            set {
                endingIndex = value;
                endingIndex = (endingIndex < StartingIndex) ? StartingIndex : endingIndex;
                endingIndex = (endingIndex > (GameObjects.Count - 1)) ? (GameObjects.Count - 1) : endingIndex;
            }//set
            get {
                return endingIndex;
            }//get
        }//public int endingIndex

        /// <summary>
        /// Sets the active.
        /// parameter[0] - active - indicates the whether GameObject.active is true of false.  default is = false
        /// parameter[1] - startingIndex - indicates the starting index to use in GameObjects.  defualt = 0
        /// parameter[2] - endingIndex - indicates the ending index to use in GameObjects. default = GameObjects.Count-1
        /// parameter[3] - the child name to use - if not defined uses root, if not found nothing is changed
        /// </summary>
        /// <returns>The active.</returns>
        /// <param name="parameters">Parameters.</param>
        public override IEnumerator SetActive(string[] parameters) {

            // Returning early on an empty list also keeps the index clamps from producing -1.
            if (GameObjects.Count == 0) {
                yield break;
            }//if (gameObjects.Count == 0)

            bool active = false;
            if (parameters.Length > 0) {
                // Only the exact lowercase "true" turns objects on. Any other text, including
                // "True", means false.
                active = (parameters[0] == "true");
            }//if (parmeters.Length > 0)

            StartingIndex = 0;
            if (parameters.Length > 1) {
                StartingIndex = int.Parse(parameters[1]);
            }//if (parmeters.Length > 1)

            EndingIndex = GameObjects.Count-1;
            if (parameters.Length > 2) {
                EndingIndex = int.Parse(parameters[2]);
            }//


            for (int index = StartingIndex; index <= EndingIndex; index++) {
                GameObject obj = GameObjects[index];
                if (obj != null) {
                    // With a child name, only that child changes and the root is left alone. A
                    // missing child is skipped silently.
                    if (parameters.Length > 3 && parameters[3] != string.Empty) {
                        Transform childTransform = obj.transform.Find(parameters[3]);
                        if (childTransform != null) {
                            childTransform.gameObject.SetActive(active);
                        }//if (childTransform != null)
                    }
                    else {
                        obj.SetActive(active);
                    }//if (parmeters.Length > 3) else
                }//if (obj != null)
            }//for (int index = startingIndex ; index <= endingIndex; index++)

            yield return null;
        }//public IEnumerator SetActive(string[] args)

        /// <summary>
        /// Sets the alpha.
        /// parameter[0] - alpha value - 0.0f to 1.0f - default = 0.0f
        /// parameter[1] - starting index - default = 0
        /// parameter[2] - ending index - default = GameObjects.Count-1
        /// parameter[3] - setChildrenAlpha - bool - default = true
        /// </summary>
        /// <returns>The alpha.</returns>
        /// <param name="parameters">Parameters.</param>
        public override IEnumerator SetAlpha(string[] parameters) {
            if (GameObjects.Count == 0) {
                yield break;
            }//if (gameObjects.Count == 0)
			
            float alpha = 0f;
			if(parameters.Length > 0) {
                alpha = float.Parse(parameters[0], CultureInfo.InvariantCulture);
			}//if(parmeters.Length > 0)
			
            StartingIndex = 0;
			if(parameters.Length > 1) {
                StartingIndex = int.Parse(parameters[1]);
			}//if(parmeters.Length > 1)
			
            EndingIndex = GameObjects.Count-1;
			if(parameters.Length > 2) {
                EndingIndex = int.Parse(parameters[2]);
			}//if(parmeters.Length > 2)

            bool setChildrenAlpha = true;
			if(parameters.Length > 3) {
                // Only exact lowercase "true" enables children. Any other text given disables
                // them.
                setChildrenAlpha = (parameters[3] == "true");
			}//if(parmeters.Length > 3)

			
            for(int index = StartingIndex ; index <= EndingIndex; index++) {
                GameObject obj = GameObjects[index];
                if(obj != null) {
                    GameObjectUtilities.SetAlpha(obj,alpha, setChildrenAlpha);
                }//if(obj != null)
            }//for(int index = startingIndex ; index <= endingIndex; index++)

            yield return null;
        }//public IEnumerator SetAlpha(string[] args)


        /// <summary>
        /// Fades the list of GameObjects.
        /// Parameter[0] - Duration - in seconds. default = 0.0
        /// Parameter[1] - Starting Alpha Value 0.0f to 1.0f - default = 0.0f
        /// Parameter[2] - Ending Alpha Value 0.0f to 1.0f - default = 1.0f
        /// Parameter[3] - Starting Index - default = 0
        /// Parameter[4] - Ending Index - default = GameObjects.Count-1
        /// Parameter[5] - fadeChildren - bool - default = true
        /// </summary>
        /// <returns>The fade.</returns>
        /// <param name="parameters">Parameters.</param>
        public override IEnumerator Fade(string[] parameters) {
            if (GameObjects.Count == 0) {
                yield break;
            }//if (gameObjects.Count == 0)

            float duration = 0f;
            if(parameters.Length > 0) {
                duration = float.Parse(parameters[0], CultureInfo.InvariantCulture);
            }//if(parmeters.Length > 0)

            float startingAlpha = 0f;
            if(parameters.Length > 1) {
                startingAlpha = float.Parse(parameters[1], CultureInfo.InvariantCulture);
            }//if(parmeters.Length > 1)

            float endingAlpha = 1f;
            if (parameters.Length > 2) {
                endingAlpha = float.Parse(parameters[2], CultureInfo.InvariantCulture);
            }//if(parmeters.Length > 2)

            StartingIndex = 0;
            if(parameters.Length > 3) {
                StartingIndex = int.Parse(parameters[3]);
            }//if(parmeters.Length > 3)

            EndingIndex = GameObjects.Count -1;
            if(parameters.Length > 4) {
                EndingIndex = int.Parse(parameters[4]);
            }//if(parmeters.Length > 4)

            bool fadeChildren = true;
            if(parameters.Length > 5) {
                fadeChildren = (parameters[5] == "true");
            }//if(parmeters.Length > 5)

            // Fades are started without waiting for them, so all objects fade together. The wait
            // below then covers the whole duration once.
            for(int index = StartingIndex ; index <= EndingIndex; index++) {
                GameObject obj = GameObjects[index];
                if(obj != null) {
                    StartCoroutine(GameObjectUtilities.Fade(obj,duration,startingAlpha,endingAlpha,fadeChildren));
                }//if(obj != null) 
            }//for(int index = startingIndex ; index <= endingIndex; index++)


            // Lets a caller that yields on this coroutine resume when the started fades should be
            // finished.
            yield return new WaitForSeconds(duration);

        }//public IEnumerator Fade(string[] args)


        /// <summary>
        /// Sets the localScale
        /// Parameter[0] - scale - default = Vector3.one (x,y,z format)
        /// Parameter[1] - startingIndex - default = 0
        /// Parameter[2] - endingIndex - default = gameObjects.Count-1
        /// </summary>
        /// <returns>The local scale.</returns>
        /// <param name="parameters">Parameters.</param>
        public override IEnumerator SetLocalScale(string[] parameters) {
            if (GameObjects.Count == 0) {
                yield break;
            }//if(gameObjects.Count == 0)

            Vector3 localScale = new Vector3(1f,1f,1f);
            if(parameters.Length > 0) {
                localScale = parseVector3Scale(parameters[0],localScale);
            }//if(parmeters.Length > 0)

            StartingIndex = 0;
            if(parameters.Length > 1) {
                StartingIndex = int.Parse(parameters[1]);
            }//if(parmeters.Length > 1)

            EndingIndex = GameObjects.Count -1;
            if(parameters.Length > 2) {
                EndingIndex = int.Parse(parameters[2]);
            }//if(parmeters.Length > 2)

            for(int index = StartingIndex ; index <= EndingIndex; index++) {
                GameObject obj = GameObjects[index];
                if(obj != null) {
                    obj.transform.localScale = localScale;
                }//if(obj != null) 
            }//for(int index = startingIndex ; index <= endingIndex; index++)

            yield return null;
        }//public IEnumerator SetLocalScale(string[] args)
        

        /// <summary>
        /// Tweens the scale to designated scale.
        /// Parameter[0] - Duration - default = 0
        /// Parameter[1] - scale - default = (x=0,y=0,z=1) (x,y,z format)
        /// Parameter[2] - from scale - default = (x=1,y=1,z=1) (x,y,z format)
        /// Parameter[3] - ease type - default = BackOut
        /// Parameter[4] - Starting Index - default = 0
        /// Parameter[5] - Ending Index - default = GameObjects.Count-1
        /// </summary>
        /// <returns>The scale.</returns>
        /// <param name="parameters">Parameters.</param>
        public override IEnumerator TweenLocalScale(string[] parameters) {
            if(GameObjects.Count == 0) {
                yield break;
            }//if(gameObjects.Count == 0)

            float duration = 0f;
            if(parameters.Length >0 ) {
                duration = float.Parse(parameters[0], CultureInfo.InvariantCulture);
            }//if(parmeters.Length > 0)

            // Default target collapses x and y to zero but keeps z at 1, so objects shrink to
            // nothing without a zero z scale.
            Vector3 toScale = new Vector3(0f,0f,1f);
            if(parameters.Length > 1) {
                toScale = parseVector3Scale(parameters[1],toScale);
            }//if(parmeters.Length > 1)


            Vector3 fromScale = new Vector3(1f,1f,1f);
            if(parameters.Length > 2) {
                fromScale = parseVector3Scale(parameters[2],fromScale);
            }//if(parmeters.Length > 2)


            string easeType = "BackOut";
            GoEaseType goEaseTypeResult = GoEaseType.BackOut;
            if(parameters.Length > 3) {
                easeType = parameters[3];
                try {
                    // Enum.Parse is case-sensitive here. A name it cannot match is logged and the
                    // BackOut default is kept, instead of failing the sequence.
                    goEaseTypeResult = (GoEaseType)System.Enum.Parse(typeof(GoEaseType),easeType);
                }//try
                catch(System.ArgumentException) {
                    Trace.TraceInformation("TweenLocalScale - easeType: ["+easeType+"] Not Defined in GoEaseType");
                }//catch (System.ArgumentException)
            }//if(parmeters.Length > 3)

            StartingIndex = 0;
            if(parameters.Length > 4) {
                StartingIndex = int.Parse(parameters[4]);
            }//if(parmeters.Length > 4)

            EndingIndex = GameObjects.Count -1;
            if(parameters.Length > 5) {
                EndingIndex = int.Parse(parameters[5]);
            }//if(parmeters.Length > 5)

            for(int index = StartingIndex ; index <= EndingIndex; index++) {
                GameObject obj = GameObjects[index];
                if(obj != null) {
                    StartCoroutine(GameObjectUtilities.TweenLocalScale(obj,duration,toScale,fromScale,goEaseTypeResult));
                }//if(obj != null) 
            }//for(int index = startingIndex ; index <= endingIndex; index++)

            yield return new WaitForSeconds((float)duration);
        }//public IEnumerator TweenLocalScale(string[] parameters) 

        /// <summary>
        /// Sets the local position.
        /// Parameter[0] - position - default = x=0,y=0,z=0 (x,y,z)
        /// Parameter[1] - startingIndex - default = 0
        /// Parameter[2] - endingIndex - default = gameObjects.Count-1
        /// </summary>
        /// <returns>The local position.</returns>
        /// <param name="parameters">Parameters.</param>
        public override IEnumerator SetLocalPosition(string[] parameters) {
            if (GameObjects.Count == 0) {
                yield break;
            }//if(gameObjects.Count == 0)
            
            Vector3 position = new Vector3(0f,0f,0f);
            if(parameters.Length > 0) {
                position = parseVector3(parameters[0],position);
            }//if(parmeters.Length > 0)
            
            StartingIndex = 0;
            if(parameters.Length > 1) {
                StartingIndex = int.Parse(parameters[1]);
            }//if(parmeters.Length > 1)
            
            EndingIndex = GameObjects.Count -1;
            if(parameters.Length > 2) {
                EndingIndex = int.Parse(parameters[2]);
            }//if(parmeters.Length > 2)
            
            for(int index = StartingIndex ; index <= EndingIndex; index++) {
                GameObject obj = GameObjects[index];
                if(obj != null) {
                    obj.transform.localPosition = position;
                }//if(obj != null) 
            }//for(int index = startingIndex ; index <= endingIndex; index++)
            
            yield return null;
        }//public IEnumerator SetLocalPosition(string[] args)



        /// <summary>
        /// Tweens the local position to designated position from designated from position.
        /// Parameter[0] - Duration - default = 0
        /// Parameter[1] - position - default = (x=0,y=0,z=0) (x,y,z format)
        /// Parameter[2] - from position - default = (x=0,y=0,z=0) (x,y,z format)
        /// Parameter[3] - ease type - default = Linear
        /// Parameter[4] - Starting Index - default = 0
        /// Parameter[5] - Ending Index - default = GameObjects.Count-1
        /// </summary>
        /// <returns>The position.</returns>
        /// <param name="parameters">Parameters.</param>
        public override IEnumerator TweenLocalPosition(string[] parameters) {
            if(GameObjects.Count == 0) {
                yield break;
            }//if(gameObjects.Count == 0)
            
            float duration = 0f;
            if(parameters.Length >0 ) {
                duration = float.Parse(parameters[0], CultureInfo.InvariantCulture);
            }//if(parmeters.Length > 0)
            
            Vector3 toPosition = new Vector3(0f,0f,0f);
            if(parameters.Length > 1) {
                toPosition = parseVector3(parameters[1],toPosition);
            }//if(parmeters.Length > 1)

            Vector3 fromPosition = new Vector3(0f,0f,0f);
            if(parameters.Length > 2) {
                fromPosition = parseVector3(parameters[2],fromPosition);
            }//if(parmeters.Length > 2)
            
            string easeType = "Linear";
            GoEaseType goEaseTypeResult = GoEaseType.Linear;
            if(parameters.Length > 3) {
                easeType = parameters[3];
                try {
                    // A name it cannot match is logged and Linear stays in use.
                    goEaseTypeResult = (GoEaseType)System.Enum.Parse(typeof(GoEaseType),easeType);
                }//try
                catch(System.ArgumentException) {
                    Trace.TraceInformation("TweenLocalPosition - easeType: ["+easeType+"] Not Defined in GoEaseType");
                }//catch (System.ArgumentException)
            }//if(parmeters.Length > 3)
            
            StartingIndex = 0;
            if(parameters.Length > 4) {
                StartingIndex = int.Parse(parameters[4]);
            }//if(parmeters.Length > 4)
            
            EndingIndex = GameObjects.Count -1;
            if(parameters.Length > 5) {
                EndingIndex = int.Parse(parameters[5]);
            }//if(parmeters.Length > 5)
            for(int index = StartingIndex ; index <= EndingIndex; index++) {
                GameObject obj = GameObjects[index];
                if(obj != null) {
                    StartCoroutine(GameObjectUtilities.TweenLocalPosition(obj,duration,toPosition,fromPosition,goEaseTypeResult));
                }//if(obj != null) 
            }//for(int index = startingIndex ; index <= endingIndex; index++)

            yield return new WaitForSeconds((float)duration);
        }//public IEnumerator TweenLocalPosition(string[] parameters) 
        

        /// <summary>
        /// Flash the specified Render and Text parameters.
        /// Parameter[0] - Start On - true or false - default = true
        /// Parameter[1] - DelayBeforeStart - default = 0.0s
        /// Parameter[2] - FlashOnTime - default = 0.0s
        /// Parameter[3] - FlashOffTime - default = 0.0s
        /// Parameter[4] - FlashCount - default = uint.MaxValue
        /// Parameter[5] - StartingIndex - default = 0
        /// Parameter[6] - EndingIndex - default = (GameObjects.Count - 1)
        /// </summary>
        /// <returns>The coroutine.</returns>
        /// <param name="parameters">Parameters.</param>
        public override IEnumerator Flash(string[] parameters) {
            // Stops any earlier flash before starting a new one, so two loops do not toggle the
            // same objects.
            StopFlash();
            bool startOn = true;
            if(parameters.Length > 0) {
                // bool.Parse accepts "true"/"false" in any case, unlike the exact "true" match in
                // SetActive and SetAlpha. Other text throws.
                startOn = bool.Parse(parameters[0]);
            }//if(parmeters.Length > 0)

            float delayBeforeStart = 0f;
            if(parameters.Length > 1) {
                delayBeforeStart = float.Parse(parameters[1], CultureInfo.InvariantCulture);
            }//if(parmeters.Length > 1)

            float flashOnTime = 0f;
            if(parameters.Length > 2) {
                flashOnTime = float.Parse(parameters[2], CultureInfo.InvariantCulture);
            }//if(parmeters.Length > 2)

            float flashOffTime = 0f;
            if(parameters.Length > 3) {
                flashOffTime = float.Parse(parameters[3], CultureInfo.InvariantCulture);
            }//if(parmeters.Length > 3)

            // Default of uint.MaxValue makes the flash run until StopFlash or the next Flash call.
            uint flashCount = uint.MaxValue;
            if(parameters.Length > 4) {
                flashCount = uint.Parse(parameters[4]);
            }//if(parmeters.Length > 4)

            // These are locals and do not go through the clamping properties. Only the upper bound
            // is clamped here, and DoFlash's loop guard skips indices that are out of range.
            int startingIndex = 0;
            if(parameters.Length > 5) {
                startingIndex = int.Parse(parameters[5]);
            }//if(parmeters.Length > 5)

            int endingIndex = GameObjects.Count-1;
            if(parameters.Length > 6) {
                endingIndex = int.Parse(parameters[6]);
                if(endingIndex >= GameObjects.Count) {
                    endingIndex = GameObjects.Count -1;
                }//if(endingIndex >= count)
            }//if(parmeters.Length > 6)

            // The handle is kept so StopFlash can end this loop. Flash itself returns after one
            // frame.
            DoFlashReference = StartCoroutine(DoFlash(startOn, delayBeforeStart, flashOnTime, flashOffTime, flashCount,startingIndex,endingIndex));

            yield return null;
        }//public IEnumerator Flash(string[] args)

        /// <summary>
        /// Stops the running flash coroutine.
        /// </summary>
        public override void StopFlash() {
            // Stopping leaves objects in whatever on/off state they had at that moment.
            if(DoFlashReference != null) {
                StopCoroutine(DoFlashReference);
            }//if(doFlashReference != null)
        }//public void StopFlash()
        #endregion

        #region feature functions - next level down ok
        protected virtual void GameObjectsSetActive(bool active,int startingIndex,int endingIndex) {
            // The guard skips negative indices and indices past the list end, so a bad range
            // changes nothing instead of throwing.
            for(int index = startingIndex; (index >= 0 && index <= endingIndex) && (index < GameObjects.Count); index++) {
                GameObjects[index].SetActive(active);
            }//for(int index = startingIndex ; index <= endingIndex; index++) {
        }//protected virtual void GameObjectsSetActive(bool active,int startingIndex,int endingIndex)


        /// <summary>
        /// Sets the start state, waits, then cycles on/off flashCount times. Every completed cycle
        /// ends with the objects off.
        /// </summary>
        protected virtual IEnumerator DoFlash(bool startOn,float delayBeforeFlash,float flashOnTime,float flashOffTime,uint flashCount,int startingIndex,int endingIndex) {
            int flashCounter = 0;

            GameObjectsSetActive(startOn,startingIndex,endingIndex);
            
            yield return new WaitForSeconds(delayBeforeFlash);
            
            while(flashCounter < flashCount) {
                GameObjectsSetActive(true,startingIndex,endingIndex);
                yield return new WaitForSeconds(flashOnTime);
                
                GameObjectsSetActive(false,startingIndex,endingIndex);
                yield return new WaitForSeconds(flashOffTime);
                
                flashCounter++;
            }//while(flashCounter < flashCount)

            yield return null;
        }//protected IEnumerator DoFlash(
        #endregion
        
        #region Animator GameObject Component Controls - plays animations on animator
        /// <summary>
        /// Plays an animation    /// </summary>
        /// <returns>The animation.</returns>
        /// <param name="args">Arguments.</param>
		public IEnumerator PlayAnimation(string[] args) {
            string animationName = string.Empty;
            string animatorPath = string.Empty;
            if(args.Length > 0) {
                animationName = args[0];
            }//if(args.Length > 0)

            if(args.Length > 1) {
                animatorPath = args[1];
            }//if(args.Length > 1)

            // Goes over every object and ignores the index range. Every object needs an Animator,
            // on itself or at animatorPath.
            foreach(GameObject obj in GameObjects) {
                Animator anim = null;
                if(animatorPath != string.Empty) {
                    anim = obj.transform.Find(animatorPath).GetComponent<Animator>();
                }//if(animatorPath != string.Empty) 
                else {
                    anim = obj.GetComponent<Animator>();
                }//if(animatorPath != string.Empty)
                anim.Play(animationName);
            }//foreach (GameObject go in gameObjects)
			
            yield return null;
        }//public IEnumerator PlayAnimation(string[] args)
        #endregion


        #region
        /// <summary>
        /// Tweens the local position from designated position back to the current local position
        /// Parameter[0] - Duration - default = 0
        /// Parameter[1] - from position - default = (x=0,y=0,z=0) (x,y,z format)
        /// Parameter[2] - ease type - default = Linear
        /// Parameter[3] - Starting Index - default = 0
        /// Parameter[4] - Ending Index - default = GameObjects.Count-1
        /// </summary>
        /// <returns>The position.</returns>
        /// <param name="parameters">Parameters.</param>
        public IEnumerator TweenFromLocalPosition(string[] parameters) {
            if(GameObjects.Count == 0) {
                yield break;
            }//if(gameObjects.Count == 0)
            
            float duration = 0f;
            if(parameters.Length >0 ) {
                duration = float.Parse(parameters[0], CultureInfo.InvariantCulture);
            }//if(parmeters.Length > 0)
            
            // This value is the tween's end point. The object's current localPosition is passed as
            // the start.
            Vector3 toPosition = new Vector3(0f,0f,0f);
            if(parameters.Length > 1) {
                toPosition = parseVector3(parameters[1],toPosition);
            }//if(parmeters.Length > 1)
            
            string easeType = "Linear";
            GoEaseType goEaseTypeResult = GoEaseType.Linear;
            if(parameters.Length > 2) {
                easeType = parameters[2];
                try {
                    goEaseTypeResult = (GoEaseType)System.Enum.Parse(typeof(GoEaseType),easeType);
                }//try
                catch(System.ArgumentException) {
                    Trace.TraceInformation("TweenLocalPosition - easeType: ["+easeType+"] Not Defined in GoEaseType");
                }//catch (System.ArgumentException)
            }//if(parmeters.Length > 2)
            
            StartingIndex = 0;
            if(parameters.Length > 3) {
                StartingIndex = int.Parse(parameters[3]);
            }//if(parmeters.Length > 3)
            
            EndingIndex = GameObjects.Count -1;
            if(parameters.Length > 4) {
                EndingIndex = int.Parse(parameters[4]);
            }//if(parmeters.Length > 4)
            
            for(int index = StartingIndex ; index <= EndingIndex; index++) {
                GameObject obj = GameObjects[index];
                if(obj != null) {
                    StartCoroutine(GameObjectUtilities.TweenLocalPosition(obj,duration,obj.transform.localPosition,toPosition,goEaseTypeResult));
                }//if(obj != null) 
            }//for(int index = startingIndex ; index <= endingIndex; index++)
            
            yield return new WaitForSeconds((float)duration);
        }//public IEnumerator TweenFromLocalPosition(string[] parameters) 
        #endregion
    }//public class GameObjectListStrategy : AGameObjectListStrategy
}//namespace GameEngine2.Strategies
