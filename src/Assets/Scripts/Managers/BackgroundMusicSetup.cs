/*
 * Sets up a level's backdrop and music: SetupLevel takes the current background's image, normal
 * music and frenzy music from BackgroundManager and starts playback, and the remaining methods
 * switch the audio manager between normal, frenzy, bonus and tally music and drive the dim and
 * frenzy background animators.
 */
using UnityEngine;
using UnityEngine.UI;
using QuameVio.BubbleShooter;

namespace QuameVio.Emoji
{
    public class BackgroundMusicSetup : MonoBehaviour
    {
        public SpriteRenderer m_textureToSet;

        
        //State Variables
        [SerializeField]
        AudioClip m_defaultMusic;
        [SerializeField]
        Texture2D m_defaultTexture;
        [SerializeField]
        Texture2D m_defaultChallengeModeTexture;
        [SerializeField]
        AudioClip m_defaultBonusModeMusic;
        [SerializeField]
        AudioClip m_challengeModeMusic;
        [SerializeField]
        AudioClip m_frenzyModeMusic;
        [SerializeField]
        AudioClip m_frenzyModeInSFX;
        [SerializeField]
        AudioClip m_frenzyModeOutSFX;
        [SerializeField]
        AudioClip m_tallyMusic;
        [SerializeField]
        Animator m_dimAnimator;
        [SerializeField]
        Animator m_frenzyAnimation;
        //Methods
        public void SetupLevel()
        {
            BackgroundData cur = BackgroundManager.GetBackground();
            m_textureToSet.sprite = cur.image;
            // These overwrite the serialized defaults, so PlayMusic always uses the current
            // background's tracks.
            m_defaultMusic = cur.music;
            m_frenzyModeMusic = cur.frenzy;
            
            PlayMusic();
        }

        /// <summary>
        /// Bonus music goes through PlayBackgroundMusic with the flag off, the same call used for
        /// the normal level track, while frenzy and normal switching go through SwapBkgMusic.
        /// </summary>
        public void PlayBonusModeMusic()
        {
            AudioManager.instance.PlayBackgroundMusic(m_defaultBonusModeMusic, false);
        }

        public void PlayFrenzyModeMusic()
        {
            AudioManager.instance.SwapBkgMusic(true, false);
        }

        public void PlayTallyMusic()
        {
            AudioManager.instance.CleanBackgroundMusic();
            AudioManager.instance.PlayBackgroundMusic(m_tallyMusic, false);
        }

        public void PlayNormalModeMusic()
        {
            AudioManager.instance.SwapBkgMusic(false, false);
        }

        public void TurnBkgOn()
        {
            // Both dim methods only set the animator's Fade flag; the animator controller decides
            // what fading looks like.
            m_dimAnimator.SetBool("Fade", true);
        }

        public void TurnBkgOff()
        {
            m_dimAnimator.SetBool("Fade", false);
        }

        private void PlayMusic()
        {
            AudioManager.instance.InstenseActive = false;

            AudioManager.instance.PlayBackgroundMusic(m_defaultMusic, false);
            AudioManager.instance.PlayBackgroundMusic(m_frenzyModeMusic, true);
            // Volume is set to half whenever background music is enabled and kept at zero when it
            // is muted: a bgmVolume of 0.8 or 0.3 both give 0.5.
            if (AudioManager.instance.bgmVolume > 0)
            {
                AudioManager.instance.SetBackgroundMusicVolume(0.50f);
            }
            else
            {
                AudioManager.instance.SetBackgroundMusicVolume(0f);
            }
            AudioManager.instance.SwapBkgMusic(false, true);         
        }
        /// <summary>
        /// Builds a sprite covering the whole texture with a centred pivot; each call creates a new
        /// Sprite.
        /// </summary>
        private void SetBackground(Texture2D texture)
        {
            m_textureToSet.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, (float)texture.width, (float)texture.height), new Vector2(0.5f, 0.5f));
        }

        public void FrenzyBkgOn()
        {
            m_frenzyAnimation.SetBool("On", true);
        }

        public void FrenzyBkgOff()
        {
            m_frenzyAnimation.SetBool("On", false);
        }
    }
}
