/*
 * Models the respin mode's reel layout. RespinModeState keeps the EmptyLocked ints, a LeftMost
 * position and an array of Others, built either from JSON or from the server DTOs. RespinPackage
 * carries just the two position fields. Each position is a JackPositionType holding a reel index
 * and a row index. A null DTO does not throw: the constructors log a trace warning and leave the
 * object at its defaults.
 */
using System.Linq;
using Newtonsoft.Json;
using DorveRo.Network.Models.Games.Beanstalk;
using DorveRo.Network;

namespace DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels
{
    public class RespinPackage //client needs
    {
        public RespinPackage() { }

        [JsonProperty]
        public JackPositionType LeftMost { get; private set; }//could be null

        [JsonProperty]
        public JackPositionType[] Others { get; private set; }
    }

    public sealed class RespinModeState
    {
        [JsonConstructor]
        public RespinModeState(int[] emptyLocked, JackPositionType leftMost, JackPositionType[] others)
        {
            EmptyLocked = emptyLocked;
            LeftMost = leftMost;
            Others = others;
        }

        /// <summary>
        /// A null DTO logs a warning and returns, leaving all three properties null.
        /// </summary>
        public RespinModeState(RespinModeStateDTO respinModeStateDto)
        {
            if (respinModeStateDto == null)
            {
                System.Diagnostics.Trace.TraceWarning(string.Format(
                    "DataContract {0} should not be null when constructing {1}", typeof(RespinModeStateDTO), GetType()));
                return;
            }

            EmptyLocked = respinModeStateDto.EmptyLocked;
            // Each DTO entry is converted on its own. Others keeps the DTO array's length and
            // order, with a null in each slot that was null.
            LeftMost = respinModeStateDto.LeftMost == null ? null : new JackPositionType(respinModeStateDto.LeftMost);
            Others = respinModeStateDto.Others == null
                ? null
                : respinModeStateDto.Others.Select(entry => entry == null ? null : new JackPositionType(entry)).ToArray();//might contain nulls
        }

        public int[] EmptyLocked { get; private set; }

        public JackPositionType LeftMost { get; private set; }

        public JackPositionType[] Others { get; private set; }

        /// <summary>
        /// Builds text only from the parts that are set, for example "EmptyLocked:...,
        /// Others[&lt;ReelIndex:2, RowIndex:1&gt;,]" with a trailing comma. A null entry in Others
        /// adds just a comma, and when EmptyLocked is null the text starts with ", ".
        /// </summary>
        public override string ToString()
        {
            var msg = string.Empty;
            if (EmptyLocked != null)
            {
                msg += "EmptyLocked:" + EmptyLocked.ToMyString();
            }
            if (LeftMost != null)
            {
                msg += ", " + LeftMost;
            }
            if (Others != null)
            {
                msg += ", Others[";
                foreach (var jp in Others)
                {
                    msg += jp + ",";
                }
                msg += "]";
            }
            return msg;
        }
    }

    public class JackPositionType
    {
        public int ReelIndex;
        public int RowIndex;

        [JsonConstructor]
        public JackPositionType(int reelIndex, int rowIndex)
        {
            ReelIndex = reelIndex;
            RowIndex = rowIndex;
        }

        /// <summary>
        /// A null DTO logs a warning and leaves both indexes at 0.
        /// </summary>
        public JackPositionType(JackStatusDTO jackStatusDto)
        {
            if (jackStatusDto == null)
            {
                System.Diagnostics.Trace.TraceWarning(string.Format(
                    "DataContract {0} should not be null when constructing {1}", typeof(JackStatusDTO), GetType()));
                return;
            }

            ReelIndex = jackStatusDto.ReelIndex;
            RowIndex = jackStatusDto.RowIndex;
        }
        /// <summary>
        /// Reel 2, row 1 gives "&lt;ReelIndex:2, RowIndex:1&gt;".
        /// </summary>
        public override string ToString()
        {
            return string.Format("<ReelIndex:{0}, RowIndex:{1}>",
                ReelIndex, RowIndex);
        }
    }
}
