/*
 * Lazily created process-wide store of star targets and an Active flag. Instance builds it marked
 * active, AddStar creates the list on first use, and DeleteInstance keeps the object but nulls the
 * list and marks it inactive.
 */
using System.Collections.Generic;

namespace EvvaRel.Games.VALRALIN
{
    public class VALRALINGameData
    {
        public List<int> VALRALINStars;

        public bool Active;

        private static VALRALINGameData _Instance;

        public void AddStar(int target)
        {
            if (VALRALINStars == null)
            {
                ResetStars();
            }
            VALRALINStars.Add(target);
        }

        public void ResetStars()
        {
            VALRALINStars = new List<int>();
        }

        public static VALRALINGameData Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new VALRALINGameData();
                    _Instance.Active = true;
                }
                return _Instance;
            }
        }

        public static void DeleteInstance()
        {
            _Instance.VALRALINStars = null;
            _Instance.Active = false;
        }
    }
}
