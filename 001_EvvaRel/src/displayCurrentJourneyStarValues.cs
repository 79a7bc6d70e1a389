/*
 * Sets a text mesh once at Start to the current journey's weighted star score: the bronze, silver
 * and gold completion counts times their inspector weights, rounded.
 */
using UnityEngine;

public class displayCurrentJourneyStarValues : MonoBehaviour
{
    public tk2dTextMesh textMesh;
    public float bronzeStarValue = 1f;
    public float SilverStarValue = 2f;
    public float GoldStarValue = 3f;

    private void Start()
    {
        float totalStarValue = 0f;
        string journeyServerId = string.Empty;

        var currentJourneyData = MetaControllers.GetInstance().JourneyController.getCurrentJourneyData();
        // With no current journey, the server id stays empty and values are still requested for
        // it.
        if (currentJourneyData)
        {
            journeyServerId = currentJourneyData.ServerId;
        }

        int[] challengeCompleteValues = MetaControllers.GetInstance().JourneyController.getChallengeCompleteValues(journeyServerId);
        // Default weights with counts 2, 1 and 3 give 2 + 2 + 9 = 13; Math.Round rounds halves to
        // even, so 2.5 shows 2.
        totalStarValue += this.bronzeStarValue * challengeCompleteValues[0];
        totalStarValue += this.SilverStarValue * challengeCompleteValues[1];
        totalStarValue += this.GoldStarValue * challengeCompleteValues[2];

        tk2dTextMeshUtils.SetText(this.textMesh, System.Math.Round((double)totalStarValue).ToString());
    }
}
