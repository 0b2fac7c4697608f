/*
 * Starts loading the scene at build index sceneIndexToLoad asynchronously each time the animator
 * enters this state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadScene : StateMachineBehaviour
{
    public int sceneIndexToLoad = 1;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        SceneManager.LoadSceneAsync(sceneIndexToLoad);
    }
}
