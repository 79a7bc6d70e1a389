/*
 * Sets text on tk2dTextMesh components in one of two ways. Set fills a list of assets by joining
 * string parameters with spaces. SetTextInChildObject fills one named child, optionally filling a
 * placeholder from the writable game model. ASetTextAssetStrategy is the base shared with the
 * free-spin variant, which adds token evaluation.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using GameEngine2.ModelStrategies;
using static GameEngine2.GameEvents;


namespace GameEngine2.Strategies
{
    internal abstract class ASetTextAssetStrategy : AViewStrategy
    {
        public abstract List<GameObject> TextAssets
        {
            get;
            set;
        }
        public abstract IEnumerator Set(string[] stringParams);
    }
    internal class SetTextAssetStrategy : ASetTextAssetStrategy
    {
        protected List<GameObject> textAssets = null;

        public override List<GameObject> TextAssets
        {
            get { return textAssets; }
            set { textAssets = value; }
        }

        public SetTextAssetStrategy()
        {
        }

        public string WritableModelVariable { get; set; }

        public override IEnumerator Set(string[] stringParams)
        {
            string textTo = string.Empty;

            // Example: ["Big","Win"] gives "Big Win". An empty array leaves the empty string,
            // which is still written to every mesh.
            if (stringParams.Length > 0)
            {
                int loopIndex = 0;
                foreach (string param in stringParams)
                {
                    if (loopIndex != 0)
                    {
                        textTo += " ";
                    }

                    textTo += param;

                    ++loopIndex;
                }
            }

            foreach (GameObject textAsset in TextAssets)
            {
                tk2dTextMesh textComponent = textAsset.GetComponent<tk2dTextMesh>();
                if (textComponent != null)
                {
                    // maxChars matches the string's length so the whole text fits, and Commit
                    // applies the change.
                    textComponent.maxChars = textTo.Length;
                    textComponent.text = textTo;
                    textComponent.Commit();
                }
            }

            yield return null;
        }

        //Set the text in a gameobject by name instead of by id (uses transform.Find and the name "childname" to locate the object)
        public void SetTextInChildObject(GameObject obj, string[] args)
        {
            // The method needs a child path in args[0] and the text in args[1]. Each failed check
            // below logs and returns without changing any text.
            if (args.Length < 2)
            {
                PSLog.LogError("Not enought parameters", true);
                return;
            }

            Transform child = obj.transform.Find(args[0]);

            if (child == null)
            {
                PSLog.LogError("No children [" + args[0] + "]", true);
                return;
            }

            tk2dTextMesh text = child.GetComponent<tk2dTextMesh>();
            if (text == null)
            {
                PSLog.LogError("Object does not have a tk2dTextMesh component", true);
                return;
            }

            var textStr = args[1];
            // Example: with WritableModelVariable "Level" and args[1] "Reach <Level>", every exact
            // "<Level>" is replaced by the model element's string form, such as "Reach 12".
            if (!string.IsNullOrEmpty(this.WritableModelVariable)) {
                textStr = textStr.Replace("<" + this.WritableModelVariable + ">", this.GetStringValueFromWritableModel());
            }

            // This path only assigns text; unlike Set, it neither sets maxChars nor calls Commit.
            text.text = textStr;
        }

        private string GetStringValueFromWritableModel() {
            // The element from the writable model is turned into text through its ToString.
            var obj = GE2GameManager.GetInstance().GameModel.writableModel.GetElement(this.WritableModelVariable);

            return obj.ToString();
        }
    }
}
