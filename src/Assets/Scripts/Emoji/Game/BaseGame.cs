/*
 * Init follows a fixed order: the subclass builds the shooter, then the HUD, then Bind subscribes
 * to both, and StartGame runs last. The shooter's game-over flag is routed to Win or Lose, and the
 * HUD's pause event to Pause. Replay reloads the active scene through
 * BaseGameInitializer.PlayLevel and its loading screen. OnDestroy unsubscribes from both.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QuameVio.BubbleShooter
{
    // A level: builds the shooter and the HUD, starts play and ends it when the shooter reports game over.
    public abstract class BaseGame : MonoBehaviour
    {
        protected BubbleShooter bubbleShooter;
        public BaseGameplayHUD gameplayHud { get; protected set; }

        protected virtual void Init()
        {
            bubbleShooter = InitializeBubbleShooter();
            gameplayHud = InitializeHUD();
            Bind();
            StartGame();
        }

        protected abstract BubbleShooter InitializeBubbleShooter();

        protected abstract BaseGameplayHUD InitializeHUD();

        protected abstract void StartGame();

        protected abstract void Win();

        protected abstract void Lose();

        protected abstract void Pause();

        protected abstract void GoToWorldMap();

        protected virtual void Replay()
        {
            BaseGameInitializer.PlayLevel(SceneManager.GetActiveScene().name);
        }

        protected virtual void Bind()
        {
            // Removing before adding keeps a repeated Bind from subscribing twice, so one game
            // over calls Win or Lose only once.
            bubbleShooter.GameOverEvent -= OnGameOver;
            bubbleShooter.GameOverEvent += OnGameOver;
            gameplayHud.PauseEvent -= Pause;
            gameplayHud.PauseEvent += Pause;
        }

        protected virtual void Unbind()
        {
            // The null checks let OnDestroy run even if Init never got as far as building the
            // shooter or HUD.
            if (bubbleShooter != null)
            {
                bubbleShooter.GameOverEvent -= OnGameOver;
            }
            if (gameplayHud != null)
            {
                gameplayHud.PauseEvent -= Pause;
            }
        }

        protected virtual void Update()
        {
        }

        protected virtual void OnDestroy()
        {
            Unbind();
        }

        private void OnGameOver(bool won)
        {
            if (won)
            {
                Win();
            }
            else
            {
                Lose();
            }
        }
    }
}
