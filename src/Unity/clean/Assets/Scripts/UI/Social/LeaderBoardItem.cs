/*
 * Shows one leaderboard row: name, score, rank badge, player highlight and avatar, plus two
 * animator pulses used while rows slide into place. Init fills the text and badges and records the
 * row's world position in startingPos. The leaderboard popup uses startingPos as the row's target
 * when tweening. SetIcon and SetName act as callbacks that later replace the avatar and the name.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
namespace QuameVio.Emoji
{
    public class LeaderBoardItem : MonoBehaviour
    {
        [SerializeField]
        private Text playerName;
        [SerializeField]
        private Text score;
        [SerializeField]
        private Text rank;
        [SerializeField]
        private Image playerIcon;
        [SerializeField]
        private Image playerlessIcon;
        [SerializeField]
        private GameObject playerHighlight;
        [SerializeField]
        private GameObject firstIcon;
        [SerializeField]
        private GameObject secondIcon;
        [SerializeField]
        private GameObject thirdIcon;
        [SerializeField]
        private GameObject otherIcon;
        [SerializeField]
        private GameObject noScoreIcon;
        [SerializeField]
        private Animator m_animator;
        /// <summary>
        /// World position captured at each Init. It is not serialized, so it only holds values set
        /// at runtime.
        /// </summary>
        [System.NonSerialized]
        public Vector3 startingPos;
        /// <summary>
        /// Resets the avatar to the placeholder, then sets the text and badges. A score of 0 or
        /// below hides the number and shows the no-score icon. Ranks 1 to 3 get their own badge,
        /// and any other rank, including 0 or a negative, shows the generic one.
        /// </summary>
        public void Init(int ranking, int scoring, string name, bool isPlayer)
        {
            startingPos = this.transform.position;
            SetIcon(string.Empty, null);
            playerName.text = name;
            score.text = scoring.ToString();
            rank.text = string.Empty + ranking;
            playerHighlight.SetActive(isPlayer);

            if (scoring <= 0)
            {
                noScoreIcon.gameObject.SetActive(true);
                this.score.gameObject.SetActive(false);
            }
            else
            {
                noScoreIcon.gameObject.SetActive(false);
                this.score.gameObject.SetActive(true);
            }

            switch (ranking)
            {
                case 1:
                    firstIcon.SetActive(true);
                    secondIcon.SetActive(false);
                    thirdIcon.SetActive(false);
                    otherIcon.SetActive(false);
                    break;
                case 2:

                    firstIcon.SetActive(false);
                    secondIcon.SetActive(true);
                    thirdIcon.SetActive(false);
                    otherIcon.SetActive(false);
                    break;
                case 3:
                    firstIcon.SetActive(false);
                    secondIcon.SetActive(false);
                    thirdIcon.SetActive(true);
                    otherIcon.SetActive(false);
                    break;
                default:
                    firstIcon.SetActive(false);
                    secondIcon.SetActive(false);
                    thirdIcon.SetActive(false);
                    otherIcon.SetActive(true);
                    break;
            }
        }
        public void KickOffAnimation()
        {
            StartCoroutine(AnimationKicks());
        }
        /// <summary>
        /// Enables the animator, waits two frames, sets On, waits two more and clears it, so the
        /// bool acts as a one-shot pulse rather than a lasting state.
        /// </summary>
        public IEnumerator AnimationKicks()
        {
            this.m_animator.enabled = true;
            yield return null;
            yield return null;
            m_animator.SetBool("On", true);
            yield return null;
            yield return null;
            m_animator.SetBool("On", false);
        }
        public void SlideStopAnimation()
        {
            StartCoroutine(SlideAnimation());
        }
        /// <summary>
        /// Same two-frame pulse as AnimationKicks, on the DoneMoving parameter.
        /// </summary>
        public IEnumerator SlideAnimation()
        {
            this.m_animator.enabled = true;
            yield return null;
            yield return null;
            m_animator.SetBool("DoneMoving", true);
            yield return null;
            yield return null;
            m_animator.SetBool("DoneMoving", false);
        }
        /// <summary>
        /// Shows the first name and the last name's initial; for example, Ana and Lopez give "Ana,
        /// L". A one-letter last name shows only the first name, and an empty part clears the text.
        /// </summary>
        public void SetName(string firstname, string lastname)
        {
            if (string.IsNullOrEmpty(firstname) || string.IsNullOrEmpty(lastname))
            {
                playerName.text = string.Empty;
            }
            else if (lastname.Length > 1)
            {
                playerName.text = firstname + ", " + lastname[0];
            }
            else
            {
                playerName.text = firstname;
            }
        }
        /// <summary>
        /// A null texture, or one under 20 pixels on either side, falls back to the placeholder
        /// icon. Otherwise the whole texture becomes a sprite with a centred pivot.
        /// </summary>
        public void SetIcon(string fbID, Texture2D iconSprite)
        {
            if (iconSprite != null && iconSprite.width >= 20 && iconSprite.height >= 20)
            {
                playerIcon.sprite = Sprite.Create(iconSprite, new Rect(0, 0, iconSprite.width, iconSprite.height), new Vector2(0.5f, 0.5f));
                playerIcon.gameObject.SetActive(true);
                playerlessIcon.gameObject.SetActive(false);
            }
            else
            {
                playerIcon.gameObject.SetActive(false);
                playerlessIcon.gameObject.SetActive(true);
            }
        }
    }
}
