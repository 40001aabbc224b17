/*
 * Static switches for test and editor behaviour.
 */
using System;
using System.Collections.Generic;
using Firebase.Auth;
using UnityEngine;

namespace Utils
{
    public class TestHelper : MonoBehaviour
    {
        public static List<string> superUsers = new List<string>
            {"tester@test.example", "tester_play@test.example"};


        /// <summary>
        /// &amp;&amp; binds before ||, so the Windows editor always counts as a super user.
        /// Elsewhere the Session must exist, FirebaseHelper must be in FirebaseDev mode and the
        /// current email must be in superUsers.
        /// </summary>
        public static bool IsSuperUser =>
            Singleton<Session>.I != null && (Singleton<FirebaseHelper>.I.mode == Mode.FirebaseDev &&
                                             superUsers.Contains(Singleton<Session>.I.CurrentEmail))
                                         || Application.platform == RuntimePlatform.WindowsEditor;

        public static bool IsTestMode => false;

        public static bool IsEditor()
        {
            return Application.platform == RuntimePlatform.WindowsEditor;
        }
    }
}
