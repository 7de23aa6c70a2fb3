// Builders of the first commit's test scenes: the victory view test, the tween test, the text benchmark
// and the Google sign-in sample.
using System;
using System.Collections.Generic;
using Assets.TK2DEasyBinding.Core;
using SignInSample;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>TestVictory over the victory view; its button "TestButton" opens the view.</summary>
        static void TestVictoryScene()
        {
            Camera2D();
            var ui = new GameObject("UI").transform;
            Victory(ui);
            ui.gameObject.AddComponent<EasyBinding>();
            new GameObject("TestVictory").AddComponent<TestVictory>().btn = Sprite("TestButton", "Button").AddComponent<tk2dUIItem>();
        }

        /// <summary>TestTween moving the sprite "Target"; Space starts its tweens.</summary>
        static void TestTweenScene()
        {
            new GameObject("TestTween").AddComponent<TestTween>().tr = Sprite("Target", "Target").transform;
        }

        /// <summary>Benchmark03 twice: TextMeshPro labels, and TextMesh labels with a font.</summary>
        static void Benchmark03Scene()
        {
            new GameObject("Benchmark03").AddComponent<TMPro.Examples.Benchmark03>();
            var mesh = new GameObject("Benchmark03TextMesh").AddComponent<TMPro.Examples.Benchmark03>();
            mesh.SpawnType = 1;
            mesh.TheFont = new Font {material = new Material((Shader)null)};
        }

        /// <summary>The sign-in sample: its status text and one button a handler.</summary>
        static void SignInSampleScene()
        {
            var sample = SignInSample(new GameObject("SignInSample"));
            var buttons = new Dictionary<string, Action>
            {
                {"SignIn", () => sample.OnSignIn()}, {"SignInSilently", sample.OnSignInSilently}, {"GamesSignIn", sample.OnGamesSignIn},
                {"SignOut", sample.OnSignOut}, {"FirebaseSignOut", sample.OnFirebaseSignOut}, {"Disconnect", sample.OnDisconnect}
            };
            foreach (var button in buttons)
                Sprite(button.Key, "Button", sample.transform).AddComponent<tk2dUIItem>().OnClick += button.Value;
        }

        /// <summary>The sign-in and cloud storage scripts on go, with the status text "Status" they write to.</summary>
        static SigninSampleScript SignInSample(GameObject go)
        {
            var sample = go.AddComponent<SigninSampleScript>();
            sample.statusText = new GameObject("Status").AddComponent<UnityEngine.UI.Text>();
            sample.statusText.transform.SetParent(go.transform, false);
            go.AddComponent<StorageSampleScript>();
            return sample;
        }
    }
}
