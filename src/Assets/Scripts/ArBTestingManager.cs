/*
 * Hooks ArBTestingService.OnSwerveUpdated onto GameConstants.ConstantsLoadedEvent when the
 * component awakes.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

using HutongGames.PlayMaker;
using QuameVio.ServerService;

public class ArBTestingManager : MonoBehaviour
{
    private static Action brd;

    private void Awake()
    {
        GameConstants.ConstantsLoadedEvent += ArBTestingService.OnSwerveUpdated;
    }
}
