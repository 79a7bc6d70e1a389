/*
 * Tracks a 0–1 performance score from per-hit grades, derives a multiplier of 1 to 4 from it, and
 * moves a mask child to show the level. It is a plain class: Setup must run before UpdateMeter,
 * and UpdateMeter is an iterator that the caller runs as a coroutine.
 */
using UnityEngine;
using System.Collections;

namespace EvvaRel.Games.VALRALIN
{
    public class VALRALINScoreMeter
    {
        Transform Mask;
        GameObject TheMeter;
        GameObject FX;
        float Score;

        public int Multiplier = 1;
        /// <summary>
        /// One flag per band, so each burst effect is created only the first time its band is
        /// reached.
        /// </summary>
        bool OkFlag, GoodFlag, AwesomeFlag;

        public VALRALINScoreMeter()
        {
        }

        public void Setup(GameObject target)
        {
            TheMeter = target;
            Mask = target.transform.Find("Mask");
            // Starts at 0.4, below the lowest multiplier band.
            Score = 0.4f;
        }

        public IEnumerator UpdateMeter(int level)
        {
            // Grade 0 lowers the score, 2 and 3 raise it, and 1 leaves it unchanged. Example: from
            // 0.4, seven grade-3 hits reach 0.61 and a multiplier of 2.
            if(level == 0)
                Score -= 0.03f;
            else if(level == 2)
                Score += 0.02f;
            else if(level == 3)
                Score += 0.03f;

            // Bands are checked before the clamp: at least 0.95 gives 4, at least 0.8 gives 3, at
            // least 0.6 gives 2.
            if(Score >= 0.95f)
            {
                Multiplier = 4;
                if(!AwesomeFlag)
                {
                    yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
                        ConfigManager.Config.GetBundleForGame("Valralin"), 
                        "Prefabs/Effects/ScoreMeterAwesomeBurst", 
                        prefab => {
                            FX = GameObject.Instantiate(prefab);
                            FX.transform.parent = TheMeter.transform;
                            FX.transform.localPosition = new Vector3(0,0,0);
                    }, false, false, false, true);

                    AwesomeFlag = true;
                }
            }
            else if(Score >= 0.8f)
            {
                Multiplier = 3;
                if(!GoodFlag)
                {
                    yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
                        ConfigManager.Config.GetBundleForGame("Valralin"), 
                        "Prefabs/Effects/ScoreMeterGoodBurst", 
                        prefab => {
                            FX = GameObject.Instantiate(prefab);
                            FX.transform.parent = TheMeter.transform;
                            FX.transform.localPosition = new Vector3(0,0,0);
                    }, false, false, false, true);

                    GoodFlag = true;
                }    
            }
            else if(Score >= 0.6f)
            {
                Multiplier = 2;
                if(!OkFlag)
                {
                   yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
                        ConfigManager.Config.GetBundleForGame("Valralin"), 
                        "Prefabs/Effects/ScoreMeterOkBurst", 
                        prefab => {
                            FX = GameObject.Instantiate(prefab);
                            FX.transform.parent = TheMeter.transform;
                            FX.transform.localPosition = new Vector3(0,0,0);
                    }, false, false, false, true);

                    OkFlag = true;
                }    
            }
            else
                Multiplier = 1;

            if(Score > 1)
                Score = 1;
            else if(Score < 0)
                Score = 0;

            // The mask rises 510 units at a full score; 0.4 puts it at 204.
            Mask.localPosition = new Vector3(0, 510 * Score,-1);

            yield return new WaitForEndOfFrame();
        }
    }
}
