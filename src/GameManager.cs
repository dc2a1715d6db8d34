/*
 * Runs one round of the game: it resets the scene to a waiting state, starts play with a
 * countdown, adds score when ScoreZone reports a rock, and shows the game-over panel when the UFO
 * reports a hit. GameStart turns on input and the bars at once, but rocks move only after GetReady
 * finishes counting down. GameOver stops everything, and one second later it shows the scores and
 * stores a new best. Clips are loaded in Awake, and the delayed steps are scheduled with Invoke by
 * method name.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class GameManager : Singleton<GameManager>
{
    public GameObject               foreGround;
    public ParallaxViewRoot         parallaxRoot;
    public Transform                parallaxViewPosLeft;
    public Transform                parallaxViewPosRight;
    public Transform                parallaxViewPosCenter;
    public UFO                      ufoLeft;
    public UFO                      ufoRight;
    public Rock[]                   rocks;
    public GameOverPanel            gameOverPanel;
    public SplitBar                 splitBar;
    public SplitBar                 trunk;
    public ScoreZone                scoreZone;
    public UILabel                  scoreLabel;
    public InputController[]        controllers;
    public HintsPanel               hintsPanel;
    public UILabel                  getReadyLabel;
    public GameObject               bgMask;

    // Game logic state
    public int                      score;

    // Sounds and Music
    AudioClip                       bgmScene0;
    AudioClip                       soundAddScore;
    AudioClip                       soundExplode;
    AudioClip                       soundGameOver;

    // Private member variables.
    int                             readyCount;


    void Awake()
    {
        // Clips are loaded once here, before Start runs GameReset, so later calls only play them.
        bgmScene0       =   Singleton<ResourceManager>.Instance.LoadResource<AudioClip>("Sounds/背景循环备选01");
        soundAddScore   =   Singleton<ResourceManager>.Instance.LoadResource<AudioClip>("Sounds/得分备选01");
        soundExplode    =   Singleton<ResourceManager>.Instance.LoadResource<AudioClip>("Sounds/撞击爆炸音效");
        soundGameOver   =   Singleton<ResourceManager>.Instance.LoadResource<AudioClip>("Sounds/gameover");
    }

    // Use this for initialization
    void Start ()
    {
        GameReset();
    }

    // Update is called once per frame
    void Update ()
    {

    }

    public void GameRestart()
    {
        // The reset happens only when PlayOnce returns true; otherwise the game-over screen stays
        // up.
        if (IapExtension.ShopChargeManager.Instance.PlayOnce())
        {
            GameReset();
        }
    }

    public void GameReset()
    {
        // Reset the external world.
        Singleton<AudioManager>.Instance.StopMusic();
        // GameOver_part2 hides the foreground, so it is shown again here.
        foreGround.SetActive(true);

        // Reset the random seed.
        UnityEngine.Random.seed = (int)Time.realtimeSinceStartup;

        // Reset the logic stuff.
        SetControllerAvailability(false);
        
        // Rocks return to their start positions with offset cleared and take the left lane. They
        // stay still until the countdown ends.
        foreach (Rock rock in rocks)
        {
            rock.enableScrolling = false;
            rock.ResetPosition();
            rock.MoveLeft();
        }

        NGUITools.SetActive(bgMask, true);
        trunk.SetEnableScrolling(false);
        splitBar.SetEnableScrolling(false);
        scoreZone.gameObject.SetActive(false);

        // The UFO tweens back to the anchor for its current lane and gets its default sprite, with
        // walking stopped.
        ufoLeft.UpdatePosition();
        ufoLeft.ResetAppearance();

        // Pre-game state.
        score = 0;
        scoreLabel.text = score.ToString();
        gameOverPanel.gameObject.SetActive(false);
        hintsPanel.gameObject.SetActive(true);
    }

    public void GameStart()
    {
        // Start the logic stuff.
        ufoLeft.EnableWalking(true);
        NGUITools.SetActive(bgMask, false);

        hintsPanel.gameObject.SetActive(false);

        trunk.SetEnableScrolling(true);
        splitBar.SetEnableScrolling(true);
        scoreZone.gameObject.SetActive(true);

        SetControllerAvailability(true);

        // GetReady decrements before it shows anything, so starting at 4 shows 3, 2, 1 and GO! one
        // second apart. The fifth call, which finds readyCount at -1, releases the rocks.
        readyCount = 4;
        GetReady();

        Singleton<AudioManager>.Instance.PlayMusic(bgmScene0, true);
    }

    public void GetReady()
    {
        readyCount--;

        if (readyCount >= 0)
        {
            NGUITools.SetActive(getReadyLabel.gameObject, true);

            if (readyCount > 0)
            {
                getReadyLabel.text = readyCount.ToString();
                Singleton<AudioManager>.Instance.PlaySound(soundAddScore, false);
            }
            else
            {
                getReadyLabel.text = "GO!";
                Singleton<AudioManager>.Instance.PlaySound(soundGameOver, false);
            }

            // The method reschedules itself by name one second later; the chain ends on the call
            // that finds readyCount below zero.
            Invoke("GetReady", 1);
        }
        else
        {
            EnableRocksScrolling(true);
        }
    }

    public void EnableRocksScrolling(bool enable)
    {
        if (rocks != null && rocks.Length > 0)
        {
            foreach(Rock rock in rocks)
                rock.enableScrolling = enable;
        }
    }

    public void GameOver()
    {
        GameOver_part1();

        // The explosion stays on screen for one second before the panel appears.
        Invoke("GameOver_part2", 1.0f);
    }

    void GameOver_part1()
    {
        // Game logic stuff.
        Singleton<AudioManager>.Instance.StopMusic();
        Singleton<AudioManager>.Instance.PlaySound(soundExplode, false);

        SetControllerAvailability(false);
        // Stopping the rocks here freezes them where the collision happened.
        EnableRocksScrolling(false);

        trunk.SetEnableScrolling(false);
        splitBar.SetEnableScrolling(false);
        scoreZone.gameObject.SetActive(false);
    }

    void GameOver_part2()
    {
        Singleton<AudioManager>.Instance.PlaySound(soundGameOver, false);
        foreGround.SetActive(false);
        gameOverPanel.gameObject.SetActive(true);

        // The stored best is read before any save, so the panel shows the previous best. A new
        // record is written only when the score is strictly higher, so a tie is not a new high
        // score.
        int bestScore = Singleton<PlayerManager>.Instance.GetBestScore();

        gameOverPanel.SetScore(score);
        gameOverPanel.SetBestScore(bestScore);

        if (score > bestScore)
        {
            Singleton<PlayerManager>.Instance.SetBestScore(score);

            gameOverPanel.SetNewHighScore(true);
        }
        else
        {
            gameOverPanel.SetNewHighScore(false);
        }
    }

    public void AddScore(GameObject theRock)
    {
        AddScore(theRock, 10);
    }

    public void AddScore(GameObject theRock, int score)
    {
        int     oldScore    =   this.score;
        int     newScore    =   this.score + score;

        // Integer division counts whole multiples of 200, so a gem is given each time the score
        // crosses one. For example, 190 to 200 goes from 0 to 1. A jump past several multiples
        // still gives a single gem.
        if (newScore / 200 > oldScore / 200)
        {
            IapExtension.ShopChargeManager.Instance.AddGem(1);
        }

        this.score = newScore;
        scoreLabel.text = this.score.ToString();

        // Only rocks whose names start with Rock-Left show a +10 effect above the left UFO;
        // Rock-Right names get no effect.
        if (theRock.name.StartsWith("Rock-Left"))
        {
            ufoLeft.PlayGainScoreEffect(10);
        }
        else if (theRock.name.StartsWith("Rock-Right"))
        {
        }

        soundAddScore = Singleton<ResourceManager>.Instance.LoadResource<AudioClip>("Sounds/得分备选01");
           Singleton<AudioManager>.Instance.PlaySound(soundAddScore, false);
    }

    public void SetControllerAvailability(bool enabled)
    {
        // Deactivating the controller GameObjects stops their Update and press handling, so input
        // cannot move the UFO outside play.
        foreach (InputController controller in controllers)
            controller.gameObject.SetActive(enabled);
    }

    public void MoveViewPointLeft()
    {
        // Each of the three view methods tweens the parallax view point to its anchor's local
        // position over 0.5 seconds.
        parallaxRoot.TweenToViewPosition(parallaxViewPosLeft.localPosition, 0.5f);
    }

    public void MoveViewPointRight()
    {
        parallaxRoot.TweenToViewPosition(parallaxViewPosRight.localPosition, 0.5f);
    }

    public void ResetViewPointPosition()
    {
        parallaxRoot.TweenToViewPosition(parallaxViewPosCenter.localPosition, 0.5f);
    }
}
