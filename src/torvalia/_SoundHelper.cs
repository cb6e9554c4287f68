using UnityEngine;

namespace torvalia
{
    /// <summary>
    /// The players' voices: a clip a tile for a discard, and one a call (peng, gang, ting, hu),
    /// in a man's voice for tsex 1 and a woman's otherwise: e.g. "man_5", "woman_peng".
    /// </summary>
    public class _SoundHelper
    {
        private _SoundHelper()
        {
        }

        private static _SoundHelper self = null;
        public static _SoundHelper Self
        {
            get
            {
                if (self == null)
                {
                    self = new _SoundHelper();
                }
                return self;
            }
        }

        /// <summary>
        /// The voice of a seated player.
        /// </summary>
        public void PlayOper(sbyte site, _PaiOper oper, sbyte pai)
        {
            Replay_PlayOper(DeskHelper.Self.PlayerArr[site].tsex, oper, pai);
        }

        /// <summary>
        /// The voice of a recorded player.
        /// </summary>
        public void Replay_PlayOper(int sex, _PaiOper oper, sbyte pai)
        {
            string name;
            switch (oper)
            {
                case _PaiOper.CHUPAI:
                    name = pai.ToString();
                    break;
                case _PaiOper.PENG:
                    name = "peng";
                    break;
                case _PaiOper.MGANG:
                case _PaiOper.BGANG:
                case _PaiOper.AGANG:
                case _PaiOper.PIZIG:
                case _PaiOper.LAIZIG:
                case _PaiOper.BUHUA:
                    name = "gang";
                    break;
                case _PaiOper.TING:
                    name = "ting";
                    break;
                case _PaiOper.HU:
                    name = "hu";
                    break;
                default:
                    return;
            }
            SoundHelper.Self.PlaySound((sex == 1 ? "man_" : "woman_") + name, 2, 1f, 1.5f);
        }
    }
}
