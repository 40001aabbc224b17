using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene loading and the olympiad level of a student.
/// </summary>
public static class GameHelper
{
    /// <summary>
    /// First topic of each stage of the course: brothers, friends, mixed, multiplication; after
    /// the last multiplication topic the course is done.
    /// </summary>
    const int BrothersTopic = 3, FriendsTopic = 12, MixedTopic = 21, MultiplyTopic = 53, LastTopic = 62;

    /// <summary>
    /// Loads the scene name in place of the open ones; onLoaded runs once it is loaded.
    /// </summary>
    public static void SceneLoad(string name, Action<AsyncOperation> onLoaded = null)
    {
        var operation = SceneManager.LoadSceneAsync(name);
        if (onLoaded != null)
            operation.completed += onLoaded;
    }

    /// <summary>
    /// The olympiad level (index into OlympicManager.settings) for the highest topic reached:
    /// 1 simple, 2 brothers, 3 friends, 4 mixed, 5 mixed in three digits (multiplication
    /// reached), 0 graduate (the last topic reached).
    /// </summary>
    public static int CalculateOlympicId(int maxTopicId)
    {
        if (maxTopicId >= LastTopic)
            return 0;
        if (maxTopicId >= MultiplyTopic)
            return 5;
        if (maxTopicId >= MixedTopic)
            return 4;
        if (maxTopicId >= FriendsTopic)
            return 3;
        return maxTopicId >= BrothersTopic ? 2 : 1;
    }
}
