using System.Collections;
using UnityEngine;
using TW_Frame;

namespace torvalia
{
    /// <summary>
    /// The table's effects under GameRunObj: one point a seat (root/keyPoint/tEffect0..3) whose
    /// children, named after an operation or an EffectNameIndex, show for a while; and the marker
    /// over the current discard (root/keyPoint/tCurr).
    /// </summary>
    public class _EffectHelper
    {
        private const float operTime = 1.5f;
        private static readonly Vector3 currOffset = new Vector3(0, 0.3f, 0);

        private Transform[] effectPoint = new Transform[Hupai.CNMAXRENNUM];
        private Transform currDachu;
        private Transform currRoot;

        private _EffectHelper()
        {
        }

        private static _EffectHelper self = null;
        public static _EffectHelper Self
        {
            get { return self; }
        }

        public static _EffectHelper LoadGame()
        {
            if (self == null)
            {
                self = new _EffectHelper();
                self.loadGame();
            }
            return self;
        }

        private void loadGame()
        {
            Transform trans = GameRunObj.Self.TranSelf;
            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                effectPoint[i] = trans.Find("root/keyPoint/tEffect" + i);
            }
            currRoot = trans.Find("root/keyPoint");
            currDachu = trans.Find("root/keyPoint/tCurr");
            currDachu.gameObject.SetActive(false);
        }

        /// <summary>
        /// Hides every effect and the discard marker, for a new round.
        /// </summary>
        public static void Init()
        {
            self.StopAll();
            self.HideCurrDachu();
        }

        private void StopAll()
        {
            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                for (int j = 0; j < effectPoint[i].childCount; j++)
                {
                    effectPoint[i].GetChild(j).gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The operation's effect (peng, gang, ting, hu...) at the seat's place.
        /// </summary>
        public void ShowOperEffect(sbyte site, _PaiOper oper)
        {
            VelnetraSDK.Self.StartCoroutine(show(site, oper.ToString(), operTime));
        }

        public void ReplayShowOperEffect(sbyte site, _PaiOper oper)
        {
            ReplaySDK.Self.StartCoroutine(show(site, oper.ToString(), operTime));
        }

        /// <summary>
        /// A result effect (e.g. Huang, no winner) at the seat's place for time seconds.
        /// </summary>
        public void ShowEffect(int site, EffectNameIndex name, float time)
        {
            VelnetraSDK.Self.StartCoroutine(show(site, name.ToString(), time));
        }

        public void ReplayShowEffect(int site, EffectNameIndex name, float time)
        {
            ReplaySDK.Self.StartCoroutine(show(site, name.ToString(), time));
        }

        private IEnumerator show(int site, string name, float time)
        {
            GameObject obj = effectPoint[site].FindChild(name).gameObject;
            obj.SetActive(true);
            yield return new WaitForSeconds(time);
            obj.SetActive(false);
        }

        /// <summary>
        /// Puts the marker over the tile and has it follow the tile.
        /// </summary>
        public void ShowCurrDachu(Transform pai)
        {
            currDachu.SetParent(pai, false);
            currDachu.localPosition = currOffset;
            currDachu.gameObject.SetActive(true);
        }

        public void HideCurrDachu()
        {
            currDachu.SetParent(currRoot, false);
            currDachu.gameObject.SetActive(false);
        }
    }
}
