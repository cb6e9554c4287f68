using System.Collections;
using UnityEngine;
using TW_Frame;

namespace torvalia
{
    /// <summary>
    /// The middle of the table (root/desk under GameRunObj): the turn countdown, one light a seat
    /// for whose turn it is, the two dice, and the glass that opens while the wall rises (deskAni).
    /// </summary>
    public class Desk
    {
        /// <summary>
        /// Seconds left of the turn; the countdown goes down once each tick.
        /// </summary>
        public int time = 0;
        public Animation deskAni;

        private UILabel lb_time;
        private GameObject[] obj_light = new GameObject[Hupai.CNMAXRENNUM];
        private UISprite[] sp_saizi = new UISprite[2];
        private GameObject obj_glass;

        private Desk()
        {
        }

        private static Desk self = null;
        public static Desk Self
        {
            get { return self; }
        }

        public static Desk LoadGame()
        {
            if (self == null)
            {
                self = new Desk();
                self.loadGame();
            }
            return self;
        }

        private void loadGame()
        {
            Transform trans = GameRunObj.Self.TranSelf.Find("root/desk");
            deskAni = trans.FindChild("ani1").GetComponent<Animation>();
            lb_time = trans.FindChild("center/lb_time").GetComponent<UILabel>();
            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                obj_light[i] = trans.FindChild("center/light" + i).gameObject;
            }
            sp_saizi[0] = trans.FindChild("center/saizi0").GetComponent<UISprite>();
            sp_saizi[1] = trans.FindChild("center/saizi1").GetComponent<UISprite>();
            obj_glass = trans.FindChild("center/glass").gameObject;
            VelnetraSDK.Self.OnTimeTickCount += OnTimeTickCount;
        }

        private void OnTimeTickCount()
        {
            if (time > 0)
            {
                time--;
            }
            lb_time.text = time.ToString("00");
        }

        public void Init()
        {
            time = 0;
            lb_time.text = string.Empty;
            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                obj_light[i].SetActive(false);
            }
            sp_saizi[0].gameObject.SetActive(false);
            sp_saizi[1].gameObject.SetActive(false);
            ShowGlass();
        }

        /// <summary>
        /// Lights the seat whose turn it is.
        /// </summary>
        public void ShowOperLight(sbyte site)
        {
            for (int i = 0; i < Hupai.CNMAXRENNUM; i++)
            {
                obj_light[i].SetActive(i == site);
            }
        }

        public void HideGlass()
        {
            obj_glass.SetActive(false);
        }

        public void ShowGlass()
        {
            obj_glass.SetActive(true);
        }

        /// <summary>
        /// Rolls the two dice for time seconds, then shows s0 and s1.
        /// </summary>
        public void PlaySaizi(sbyte s0, sbyte s1, float time)
        {
            VelnetraSDK.Self.StartCoroutine(rollSaizi(s0, s1, time));
        }

        /// <summary>
        /// As PlaySaizi, on the replay object, so that it stops with the replay.
        /// </summary>
        public void ReplayPlaySaizi(sbyte s0, sbyte s1, float time)
        {
            ReplaySDK.Self.StartCoroutine(rollSaizi(s0, s1, time));
        }

        private IEnumerator rollSaizi(sbyte s0, sbyte s1, float time)
        {
            sp_saizi[0].gameObject.SetActive(true);
            sp_saizi[1].gameObject.SetActive(true);
            float end = Time.time + time;
            while (Time.time < end)
            {
                sp_saizi[0].spriteName = "saizi" + UnityEngine.Random.Range(1, 7);
                sp_saizi[1].spriteName = "saizi" + UnityEngine.Random.Range(1, 7);
                yield return new WaitForSeconds(0.1f);
            }
            sp_saizi[0].spriteName = "saizi" + s0;
            sp_saizi[1].spriteName = "saizi" + s1;
        }
    }
}
