/*
 * Builds a GoalProgress from a server dictionary and lets callers overwrite its completion
 * percentage in place. Parsing needs all seven MandatoryKeys and produces a new object, while
 * SetNewProgress changes the instance it is given.
 */
using System.Collections.Generic;
using DorveRo.Network.Models.Challenges;

namespace DorveRo.Network.DtoExtensions.Strip
{
    public static class GoalProgressDtoExtensions
    {
        private const string CompleteKey = "Complete";
        private const string ActionIdKey = "ActionId";
        private const string TargetTextLocKeyKey = "TargetTextLocKey";
        private const string TargetNumKey = "TargetNum";
        private const string TargetImageKey = "TargetImage";
        private const string TargetImageCountKey = "TargetImageCount";
        private const string PercentCompleteKey = "PercentComplete";

        private static readonly List<string> MandatoryKeys = new List<string>
        {
            CompleteKey,
            ActionIdKey,
            TargetTextLocKeyKey,
            TargetNumKey,
            TargetImageKey,
            TargetImageCountKey,
            PercentCompleteKey
        };

        public static GoalProgress UpdateFromDictionary(this GoalProgress goalProgress, IDictionary<string, object> dictionary)
        {
            // Invalid input returns the receiver as is. The ChallengeProgress parser passes a
            // fresh GoalProgress here, so it gets a blank object rather than null.
            if (!DtoUtils.IsDictionaryValid(dictionary, MandatoryKeys, typeof(GoalProgress)))
            {
                return goalProgress;
            }

            goalProgress = new GoalProgress
            {
                Complete = dictionary.GetBool(CompleteKey),
                ActionId = dictionary.GetString(ActionIdKey),
                TargetTextLocKey = dictionary.GetString(TargetTextLocKeyKey),
                TargetNum = dictionary.GetInt(TargetNumKey),
                TargetImage = dictionary.GetString(TargetImageKey),
                TargetImageCount = dictionary.GetInt(TargetImageCountKey),
                PercentComplete = dictionary.GetDecimal(PercentCompleteKey)
            };
            
            return goalProgress;
        }

        /// <summary>
        /// Unlike UpdateFromDictionary, this changes the existing object, so every holder of that
        /// reference sees the new value. The percentage is stored exactly as passed.
        /// </summary>
        public static void SetNewProgress(this GoalProgress goalProgress, decimal percentComplete)
        {
            goalProgress.PercentComplete = percentComplete;   
        }
    }
}
