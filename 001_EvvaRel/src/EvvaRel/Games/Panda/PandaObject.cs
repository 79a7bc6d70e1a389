/*
 * Drives a panda character that shows one pose child at a time. While a beam target is set, Update
 * stretches and turns a beam object each frame from an offset point on the panda to that target.
 * FireBeam sets the target and the fire pose, and StopFireBeam clears them and hides the beam.
 */
using UnityEngine;

namespace EvvaRel.Games.Panda
{
	public class PandaObject : MonoBehaviour
	{	
		public GameObject firePose = null;
		public GameObject winPose = null;
		public GameObject idlePose = null;
		public GameObject frozenPose = null;
		public GameObject losePose = null;
		public GameObject beam = null;
		public GameObject beamOffset = null;
		
		protected PandeMissileBonusPandasController	pandaController = null;
		protected GameObject					beamTarget = null;
		protected const float					beamScaleFactor = 1.0f;
		protected const float					offsetYBeamStart = 100.0f;
		
		// Use this for initialization
		void Start ()
		{
			SetPose(PandaPose.IDLE);
			
			// The beam moves to the panda's parent, so its localPosition shares the space of the
			// panda's localPosition used in Update.
			beam.transform.parent = transform.parent;
			Vector3 beamScale = beam.transform.localScale;
			beamScale.x = 15.0f;
			beamScale.z = 1.0f;
			beam.transform.localScale = beamScale;
			
			beam.SetActive(false);
		}
		
		// Update is called once per frame
		void Update ()
		{
			if (beamTarget != null)
			{
				Vector3 beamPos = transform.localPosition;
				// The offset is multiplied by the panda's own scale because the beam no longer
				// sits under the panda.
				beamPos.y = beamPos.y + (beamOffset.transform.localPosition.y * transform.localScale.y);
				beamPos.x = beamPos.x + (beamOffset.transform.localPosition.x * transform.localScale.x);
				Vector3 beamEnd = beamTarget.transform.localPosition - beamPos;
				beamEnd.z = 0.0f;
				// The beam is centered on the midpoint, and its x scale equals the span. For
				// example, a start at (0,0) and an end at (200,0) put it at (100,0) with x scale
				// 200.
				beam.transform.localPosition = beamPos + (0.5f * beamEnd);
				
				Vector3 beamScale = beam.transform.localScale;
				beamScale.x = beamEnd.magnitude * beamScaleFactor;
				beamScale.z = 1.0f;
				beam.transform.localScale = beamScale;
				
				if(beamEnd.magnitude > 0.0f)
				{
					// Points the beam's right axis from the target back toward the panda. This is
					// skipped at zero length, where there is no direction.
					beam.transform.right = -beamEnd.normalized;
				}
			}
		}
		
		public void SetController(PandeMissileBonusPandasController ctl)
		{
			pandaController = ctl;
		}
		
		/// <summary>
		/// Hides all five poses first, so a value outside the cases leaves none shown.
		/// </summary>
		public void SetPose(PandaPose pose)
		{
			firePose.SetActive(false);
			winPose.SetActive(false);
			idlePose.SetActive(false);
			frozenPose.SetActive(false);
			losePose.SetActive(false);
			
			switch (pose)
			{
				case PandaPose.FIRE:
					firePose.SetActive(true);
					break;
				case PandaPose.FROZEN:
					frozenPose.SetActive(true);
					break;
				case PandaPose.IDLE:
					idlePose.SetActive(true);
					break;
				case PandaPose.WIN:
					winPose.SetActive(true);
					break;
				case PandaPose.LOSE:
					losePose.SetActive(true);
					break;
				default:
					break;
			}
		}
		
		public void FireBeam(GameObject target)
		{
			beamTarget = target;
			beam.SetActive(true);
			SetPose(PandaPose.FIRE);
		}
		
		public void StopFireBeam()
		{
			// Returns to idle only if a beam was active, so calling this otherwise keeps the
			// current pose.
			if (beamTarget != null)
			{
				SetPose(PandaPose.IDLE);
			}
			beamTarget = null;
			beam.SetActive(false);
		}
	}
}
