/*
 * Wraps analytics reporting for the game in static methods, so callers never build events
 * themselves. Each method forwards its arguments to AnalyticsManager.SendEvent together with a
 * prebuilt EventKey. The key carries the event name and the parameter names in order. No state is
 * kept between calls.
 */
using UnityEngine;
using HyperCasual.Analytics;

public class SnowballEventManager
{

  /// <summary>
  /// The first string is the event name, and the rest are parameter names matched by position to
  /// the type arguments. SendEvent calls must pass values in that same order: play_count, sec,
  /// kill, order.
  /// </summary>
  static readonly EventKey<int, int, int, float> EventKeyGameResult
        = new EventKey<int, int, int, float>("game_result", "play_count", "sec", "kill", "order");

    static readonly EventKey EventKeyFirstPlace
         = new EventKey("is_first_place");

    static readonly EventKey EventKeyInThirdPlace
     = new EventKey("is_in_third_place");

    /// <summary>
    /// Sends play_count, exp, rank and victory_rate. The victory rate is the only float value the
    /// callers pass in.
    /// </summary>
    static readonly EventKey<int, int, int, float> EventKeyPlayerStatus
        = new EventKey<int, int, int, float>("player_status", "play_count", "exp", "rank", "victory_rate");

    static readonly EventKey<string> EventKeyCollectName
       = new EventKey<string>("name_collection", "player_name");


    static readonly EventKey<int> EventKeyStartTournament
       = new EventKey<int>("tournament_start", "round");

    static readonly EventKey<int, bool> EventKeyEndTournament
       = new EventKey<int, bool>("tournament_end", "round", "victory");


    static readonly EventKey<string> EventKeyChangeSkin
       = new EventKey<string>("change_skin", "name");

    /// <summary>
    /// The int order fills the key's float slot through C#'s implicit int-to-float conversion.
    /// </summary>
    public static void SendEventGameResult(int playCount, int sec, int kill, int order)
    {
        AnalyticsManager.SendEvent(EventKeyGameResult, playCount, sec, kill, order);
    }

    public static void SendEventPlayerStatus(int playCount,  int exp, int rank, float victoryRate)
    {
        AnalyticsManager.SendEvent(EventKeyPlayerStatus, playCount, exp, rank, victoryRate);
    }

    public static void SendEventCollectPlayerName(string name)
    {
        AnalyticsManager.SendEvent(EventKeyCollectName, name);
    }  

    public static void SendEventStartTournament(int round)
    {
        AnalyticsManager.SendEvent(EventKeyStartTournament, round);
    }

    public static void SendEventEndTournament(int round, bool isVictory)
    {
        AnalyticsManager.SendEvent(EventKeyEndTournament, round, isVictory);
    }

    public static void SendEventChangeSkin(string skinName)
    {
        AnalyticsManager.SendEvent(EventKeyChangeSkin, skinName);
    }
}
