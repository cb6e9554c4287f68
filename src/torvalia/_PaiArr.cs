using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace torvalia
{
    /// <summary>
    /// Base of the tile rows. Each row hangs its tiles under one key point a seat, found under
    /// GameRunObj's table; the offsets are one tile's width, thickness and depth.
    /// </summary>
    public class _PaiArr
    {
        /// <summary>
        /// 桌子人数
        /// </summary>
        public const int cnRundeskNum = 4;

        public static Vector3 xoffset = new Vector3(0.3f, 0, 0);
        public static Vector3 yoffset = new Vector3(0, 0.2f, 0);
        public static Vector3 zoffset = new Vector3(0, 0, -0.4f);

        /// <summary>
        /// The last tile discarded, while it can still be claimed.
        /// </summary>
        public static Majiang CurrDachuPai = null;

        /// <summary>
        /// Where the last discard left the hand.
        /// </summary>
        public static Vector3 PosDachuFrom = Vector3.zero;

        /// <summary>
        /// Tiles lit by ChangeColor (select, active) and tiles locked by it (unclick).
        /// </summary>
        private static List<Majiang> colorPai = new List<Majiang>();
        private static List<Majiang> lockPai = new List<Majiang>();

        protected Transform[] keyPoint;

        protected void InitKeyPoint(string[] paths, Vector3[] poss)
        {
            keyPoint = new Transform[paths.Length];
            for (int i = 0; i < paths.Length; i++)
            {
                keyPoint[i] = GameRunObj.Self.TranSelf.Find(paths[i]);
                keyPoint[i].localPosition = poss[i];
            }
        }

        public static void ChangeColor(Majiang mj, MjColor col)
        {
            switch (col)
            {
                case MjColor.select:
                    mj.SetColor(new Color(1f, 1f, 0.5f, 1f));
                    colorPai.Add(mj);
                    break;
                case MjColor.active:
                    mj.SetColor(new Color(0.6f, 1f, 0.6f, 1f));
                    colorPai.Add(mj);
                    break;
                case MjColor.unclick:
                    mj.SetColor(new Color(0.6f, 0.6f, 0.6f, 1f));
                    lockPai.Add(mj);
                    break;
            }
        }

        /// <summary>
        /// Puts every lit tile back to its colour; a locked tile stays grey.
        /// </summary>
        public static void ReColor()
        {
            foreach (Majiang mj in colorPai)
            {
                if (lockPai.Contains(mj))
                {
                    mj.SetColor(new Color(0.6f, 0.6f, 0.6f, 1f));
                }
                else
                {
                    mj.SetColor(new Color(1f, 1f, 1f, 1f));
                }
            }
            colorPai.Clear();
        }

        /// <summary>
        /// Puts every locked tile back to its colour.
        /// </summary>
        public static void UnLockColor()
        {
            foreach (Majiang mj in lockPai)
            {
                mj.SetColor(new Color(1f, 1f, 1f, 1f));
            }
            lockPai.Clear();
        }

        /// <summary>
        /// Forgets the tiles of the rows being unloaded.
        /// </summary>
        protected static void _UnloadGame()
        {
            CurrDachuPai = null;
            colorPai.Clear();
            lockPai.Clear();
        }

        /// <summary>
        /// Plays a sound after delay seconds.
        /// </summary>
        protected void PlaySound(string name, float delay)
        {
            VelnetraSDK.Self.StartCoroutine(laterSound(name, delay));
        }

        private IEnumerator laterSound(string name, float delay)
        {
            yield return new WaitForSeconds(delay);
            SoundHelper.Self.PlaySound(name, 3, 1f, 1.5f);
        }
    }
}
