/*
 * Places every GameObject in AttachObjects at one location of a NinePointAnchor on the view root,
 * all with the same local offset, and destroys them all on Remove. The location is set by name
 * through the AnchorLocation string property.
 */
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;

namespace GameEngine2.Strategies
{
    public class AttachToAnchorStrategy : AUIIntegrationStrategy
    {
        protected List<GameObject> attachObjects;
        protected NinePointAnchor.Location anchorLocation;
        protected Vector3 offset;

        public AttachToAnchorStrategy()
        {
        }

        //
        // Properties
        // 
        public override List<GameObject> AttachObjects
        {
            get { return attachObjects; }
            set { attachObjects = value; }
        }

       
        public string AnchorLocation
        {
            get { return anchorLocation.ToString(); }
            set
            {
                try
                {
                    // Matching ignores case. An unknown name only logs an error and keeps the
                    // previous location, which starts as the field's default enum value.
                    anchorLocation = (NinePointAnchor.Location)Enum.Parse(typeof(NinePointAnchor.Location), value, true);
                }
                catch(System.ArgumentException)
                {
                    Trace.TraceError("Anchor Location: ["+value+"] not found in Enum NinePointAnchor.Location");
                }
            }
        }

        public Vector3 Offset
        {
            get { return offset; }
            set { offset = value; }
        }
 

        public override IEnumerator Attach()
        {
            // This component must sit two levels below the view root. If the root has no child
            // named ViewAnchors, or that child has no NinePointAnchor, nothing is attached.
            Transform ViewRoot = transform.parent.parent;
			Transform ViewAnchorGo = ViewRoot.FindChild("ViewAnchors");

			NinePointAnchor ViewAnchor = null;
			if (ViewAnchorGo != null)
			{
				ViewAnchor = ViewAnchorGo.GetComponent<NinePointAnchor>();
			}
			

            if (ViewAnchor != null)
            {
				 foreach (GameObject attachObject in attachObjects)
			     {
                	 ViewAnchor.SetParent(attachObject, anchorLocation);
                	 // Each object's local position is set after SetParent, so every attached
                	 // object gets the same Offset.
                	 attachObject.transform.localPosition = Offset;
                 }
            }

              yield return null;
        }

        public override IEnumerator Remove()
        {
             foreach (GameObject attachObject in attachObjects)
             {
                // Each object is destroyed, but the list still holds the references afterwards.
                Destroy(attachObject);
             }

            yield return null;
        }
    }
}
