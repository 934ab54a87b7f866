/*
 * Holds game state in static fields shared across scenes and mirrors it to PlayerPrefs under fixed
 * keys. Progress (level, comic, waypoint, scores) is written by SaveGameData, settings by
 * SaveGameSettings, and registration and player name by SaveAnalyticsSettings. LoadGameData reads
 * each group back only when that group's marker key exists. Chapter play skips both loading and
 * saving of progress, so a chapter run leaves the stored game alone. Only SaveAnalyticsSettings
 * calls PlayerPrefs.Save; the other writers leave flushing to a later Save or to Unity.
 */
using System;
using UnityEngine;

public class PersistentGameData : MonoBehaviour {
    public static bool mainMenuLoadedBefore;
    public static bool existsAlready;
    public static bool chapterPlay;
    public static bool endOfChapter;
    public static bool paused;
    public static bool playerDead;
    public static int level;
    public static int comic;
    public static int powerLevel;
    public static int score;
    public static int comboScore;
    public static int hits;
    public static int misses;

    public static string fontBase = "Fonts/SF Comic Script/SF Comic Script";
    public static float controlSensitivity = 2.0f;
    public static float musicVolume = 0.5f;
    public static float sfxVolume = 1.0f;
    public static string waypoint = string.Empty;
    /// <summary>
    /// -1 means no level recorded yet; SaveGameData raises it to level whenever level is higher.
    /// </summary>
    public static int highestCompletedLevel = -1;

    public static string playerName = string.Empty;
    public static bool deviceRegisteredWithServer;
    public static bool gameCompleted;
    public static int totalScore;

    public static void InitialSensitivitySetup() {
        // Runs only until settings are first stored: once the sensitivity key exists, the stored
        // value wins. A screen 1280 wide gets 4.5, one 960 wide gets 2.0.
        if (PlayerPrefs.HasKey("sensitivity")) return;

        if (Screen.width > 1000) {
            controlSensitivity = 4.5f;
        } else {
            controlSensitivity = 2.0f;
        }
        SaveGameSettings();
    }

    public static void ResetSaveData() {
        // Unlike NewLevelSave, this also clears totalScore, and level 0 is what GameWasSaved reads
        // as no saved game; highestCompletedLevel is kept.
        level = 0;
        comic = 0;
        waypoint = string.Empty;
        powerLevel = 0;
        score = 0;
        comboScore = 0;
        hits = 0;
        misses = 0;
        totalScore = 0;
        SaveGameData();
    }

    public static void DeleteGameData() {
        // Static fields keep their current values, and a later LoadGameData will not reset them
        // because every marker key is gone.
        PlayerPrefs.DeleteAll();
    }

    public static void NewLevelSave(int newLevel, int newComic) {
        // Per-level counters are zeroed while totalScore, gameCompleted and highestCompletedLevel
        // carry over.
        level = newLevel;
        comic = newComic;
        waypoint = string.Empty;
        powerLevel = 0;
        score = 0;
        comboScore = 0;
        hits = 0;
        misses = 0;
        SaveGameData();
    }

    public static bool GameWasSaved() {
        // Reloads first so the answer reflects storage; on a fresh install level keeps its default
        // 0. In chapter play the load only zeroes score, so the in-memory level decides.
        LoadGameData();
        return level > 0;
    }

    public static void LoadGameData() {
        // Chapter play starts each run with a zero score and ignores stored progress.
        if (chapterPlay) {
            score = 0;
            return;
        }

        if (PlayerPrefs.HasKey("registered")) {
            // The first load that finds registered but no reregistered flag forces the in-memory
            // registration to false and sets the flag, so later loads take the stored registered
            // value.
            if (PlayerPrefs.HasKey ("reregistered")) {
                if ( PlayerPrefs.GetInt ("reregistered") == 1) {
                    deviceRegisteredWithServer = Convert.ToBoolean(PlayerPrefs.GetInt("registered"));
                }
            } else {
                deviceRegisteredWithServer = false;
                PlayerPrefs.SetInt ("reregistered", 1);
            }
            playerName = PlayerPrefs.GetString("playerName");
        }
        // The level key marks the whole progress group; the other keys are read with GetInt's
        // default of 0 or GetString's empty string if absent.
        if (PlayerPrefs.HasKey("level")) {
            gameCompleted = Convert.ToBoolean(PlayerPrefs.GetInt("completed"));
            highestCompletedLevel = PlayerPrefs.GetInt("highlevel");
            level = PlayerPrefs.GetInt("level");
            comic = PlayerPrefs.GetInt("comic");
            waypoint = PlayerPrefs.GetString("waypoint");
            powerLevel = PlayerPrefs.GetInt("power");
            score = PlayerPrefs.GetInt("score");
            comboScore = PlayerPrefs.GetInt("combo");
            hits = PlayerPrefs.GetInt("hits");
            misses = PlayerPrefs.GetInt("misses");
            totalScore = PlayerPrefs.GetInt("totalScore");
        }

        // The sensitivity key marks the settings group written by SaveGameSettings.
        if (PlayerPrefs.HasKey("sensitivity")) {
            controlSensitivity = PlayerPrefs.GetFloat("sensitivity");
            musicVolume = PlayerPrefs.GetFloat("music");
            sfxVolume = PlayerPrefs.GetFloat("sfx");
        }
    }

    public static void SaveAnalyticsSettings() {
        PlayerPrefs.SetInt("registered", Convert.ToInt32(deviceRegisteredWithServer));
        PlayerPrefs.SetString("playerName", playerName);
        PlayerPrefs.Save();
    }

    public static void SaveGameSettings() {
        // No PlayerPrefs.Save here, so these values rely on a later flush.
        PlayerPrefs.SetFloat("sensitivity", controlSensitivity);
        PlayerPrefs.SetFloat("music", musicVolume);
        PlayerPrefs.SetFloat("sfx", sfxVolume);
    }

    public static void SaveGameData() {
        // Chapter play never writes progress, keeping the stored game intact.
        if (chapterPlay)
            return;

        // With level 5 and highestCompletedLevel 3, the stored high level becomes 5; a lower level
        // leaves it unchanged.
        if (level > highestCompletedLevel)
            highestCompletedLevel = level;

        PlayerPrefs.SetInt("completed", Convert.ToInt32(gameCompleted));
        PlayerPrefs.SetInt("highlevel", highestCompletedLevel);
        PlayerPrefs.SetInt("level", level);
        PlayerPrefs.SetInt("comic", comic);
        PlayerPrefs.SetString("waypoint", waypoint);
        PlayerPrefs.SetInt("power", powerLevel);
        PlayerPrefs.SetInt("score", score);
        PlayerPrefs.SetInt("combo", comboScore);
        PlayerPrefs.SetInt("hits", hits);
        PlayerPrefs.SetInt("misses", misses);
        PlayerPrefs.SetInt("totalScore", totalScore);
    }
}
