using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace torvalia
{
    /// <summary>
    /// One tile on the table. The tile has a 3D face ("3d") and a flat face for the own hand
    /// ("2d"), a wild mark ("lz") and a ting flag ("ting"); the face sprite is the value as text,
    /// "100" is the back. The rows keep their tiles and only move, show and hide them.
    /// </summary>
    public class Majiang : MonoBehaviour
    {
        /// <summary>
        /// How far a selected tile is raised, in its row's frame (the hand stands turned 90° about
        /// x, so local -z is up on the screen).
        /// </summary>
        static readonly Vector3 selectOffset = new Vector3(0, 0, -0.1f);

        public event MjClick eventPai;

        private GameObject obj_3d;
        private GameObject obj_2d;
        private UISprite sp_3d;
        private UISprite sp_2d;
        private UISprite sp_laizi;
        private UISprite sp_ting;
        private Animation ani;

        private sbyte paiVal = 0;
        private sbyte owner = -1;
        private sbyte from = -1;
        private bool is2D = false;
        private bool turnRound = false;
        private bool selected = false;
        private bool eventsEnable = false;
        private bool mouseIn = false;
        private Vector3 localPos = Vector3.zero;
        private Color color = new Color(1, 1, 1, 1);

        void Awake()
        {
            obj_3d = transform.FindChild("3d").gameObject;
            obj_2d = transform.FindChild("2d").gameObject;
            sp_3d = transform.FindChild("3d/pai").GetComponent<UISprite>();
            sp_2d = transform.FindChild("2d/pai").GetComponent<UISprite>();
            sp_laizi = transform.FindChild("lz").GetComponent<UISprite>();
            sp_ting = transform.FindChild("ting").GetComponent<UISprite>();
            ani = gameObject.GetComponent<Animation>();
            sp_laizi.enabled = false;
            sp_ting.enabled = false;
            refresh();
        }

        private void refresh()
        {
            string sprite = turnRound ? "100" : paiVal.ToString();
            sp_3d.spriteName = sprite;
            sp_2d.spriteName = sprite;
            sp_3d.color = color;
            sp_2d.color = color;
            obj_2d.SetActive(is2D);
            obj_3d.SetActive(!is2D);
        }

        /// <summary>
        /// Redraws the tile from its state.
        /// </summary>
        public void WakeUp()
        {
            refresh();
        }

        public sbyte PaiVal
        {
            get { return paiVal; }
            set
            {
                paiVal = value;
                refresh();
            }
        }

        /// <summary>
        /// 花色: 0 characters, 1 bamboo, 2 dots, 3 winds, 4 dragons.
        /// </summary>
        public sbyte Huase
        {
            get { return (sbyte)(paiVal / 10); }
        }

        /// <summary>
        /// A hidden tile goes back to its row's pool: face up, not raised, no marks.
        /// </summary>
        public bool Visible
        {
            get { return gameObject.activeSelf; }
            set
            {
                if (!value)
                {
                    if (selected)
                    {
                        selected = false;
                        transform.localPosition = localPos;
                    }
                    turnRound = false;
                    mouseIn = false;
                    sp_ting.enabled = false;
                    sp_laizi.enabled = false;
                    refresh();
                }
                gameObject.SetActive(value);
            }
        }

        public sbyte Owner
        {
            get { return owner; }
        }

        /// <summary>
        /// The seat that gave this tile to a meld.
        /// </summary>
        public sbyte From
        {
            get { return from; }
            set { from = value; }
        }

        public void SetParent(Transform parent, sbyte site)
        {
            transform.SetParent(parent, false);
            owner = site;
        }

        /// <summary>
        /// The tile's place in its row: MoveBack returns here and a raise is taken from here.
        /// </summary>
        public Vector3 LocalPos
        {
            get { return localPos; }
            set
            {
                localPos = value;
                transform.localPosition = selected ? localPos + selectOffset : localPos;
            }
        }

        /// <summary>
        /// Puts the tile at its place at once, not raised, as at the start of a round.
        /// </summary>
        public void SetLocalPos(Vector3 pos)
        {
            selected = false;
            localPos = pos;
            transform.localPosition = pos;
        }

        public bool IsSelected
        {
            get { return selected; }
            set
            {
                selected = value;
                transform.localPosition = selected ? localPos + selectOffset : localPos;
            }
        }

        /// <summary>
        /// Face down: the face shows the back sprite, the value is kept.
        /// </summary>
        public bool TurnRound
        {
            get { return turnRound; }
            set
            {
                turnRound = value;
                refresh();
            }
        }

        /// <summary>
        /// Shows the tile with its flat face (the own hand).
        /// </summary>
        public bool To2D
        {
            get { return is2D; }
            set
            {
                is2D = value;
                refresh();
                gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Shows the tile with its 3D face.
        /// </summary>
        public bool To3D
        {
            get { return !is2D; }
            set
            {
                is2D = !value;
                refresh();
                gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Whether the mouse and touch messages raise eventPai.
        /// </summary>
        public bool EventsEnable
        {
            get { return eventsEnable; }
            set { eventsEnable = value; }
        }

        internal void SetColor(Color val)
        {
            color = val;
            refresh();
        }

        /// <summary>
        /// The wild mark shows when the value is one of lzArr.
        /// </summary>
        public void SetLaizi(List<sbyte> lzArr)
        {
            sp_laizi.enabled = lzArr != null && lzArr.Contains(paiVal);
        }

        public void SetTingFlag()
        {
            sp_ting.enabled = true;
        }

        public void HideTingFlag()
        {
            sp_ting.enabled = false;
        }

        /// <summary>
        /// Plays the clip of that name; show makes the tile visible for it.
        /// </summary>
        public void PlayAni(MjAni clip, bool show)
        {
            if (show)
            {
                gameObject.SetActive(true);
            }
            ani.Play(clip.ToString());
        }

        /// <summary>
        /// Moves to a new place in the row at once; that place becomes the tile's own.
        /// </summary>
        public void MoveTo(Vector3 pos)
        {
            LocalPos = pos;
        }

        /// <summary>
        /// Moves to a new place in the row over time; that place becomes the tile's own.
        /// </summary>
        public void MoveTo(Vector3 pos, float time)
        {
            localPos = pos;
            transform.DOLocalMove(selected ? pos + selectOffset : pos, time);
        }

        /// <summary>
        /// Flies out to a point (a discard to the middle of the table); MoveBack brings it home.
        /// </summary>
        public void MoveTo(Transform to)
        {
            MoveTo(to, null);
        }

        /// <summary>
        /// Starts at from's place (when given) and flies to to's place (when given).
        /// </summary>
        public void MoveTo(Transform to, Transform from)
        {
            if (from != null)
            {
                transform.position = from.position;
            }
            if (to != null)
            {
                transform.DOMove(to.position, 0.2f);
            }
        }

        /// <summary>
        /// Flies back to the tile's place over time.
        /// </summary>
        public void MoveBack(float time)
        {
            transform.DOLocalMove(localPos, time);
        }

        /// <summary>
        /// Waits delay, then flies back to the tile's place over time.
        /// </summary>
        public void MoveBack(float delay, float time)
        {
            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(delay);
            seq.Append(transform.DOLocalMove(localPos, time));
        }

        /// <summary>
        /// Flies to a new place in the row, which becomes the tile's own.
        /// </summary>
        public void MoveBack(Vector3 pos, float time)
        {
            localPos = pos;
            transform.DOLocalMove(pos, time);
        }

        public void MoveBack(Vector3 pos)
        {
            MoveBack(pos, 0.2f);
        }

        private void raise(int way)
        {
            if (eventsEnable && eventPai != null)
            {
                eventPai(this, way);
            }
        }

        // The engine's messages: a press and release on the tile is a click; a press on the
        // tile released after the pointer left it (a drag off the hand) is a touch end.
        void OnMouseUpAsButton()
        {
            raise(0);
        }

        void OnMouseEnter()
        {
            mouseIn = true;
            raise(1);
        }

        void OnMouseExit()
        {
            mouseIn = false;
            raise(2);
        }

        void OnMouseUp()
        {
            if (!mouseIn)
            {
                raise(3);
            }
        }
    }
}
