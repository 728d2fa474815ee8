using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class MenuTests : Play
{
    [Fact]
    public void TheMainMenuShowsAtStartAndSelloutIsRemembered()
    {
        string screen = Program.Screenshot();
        foreach (string shown in new[] { "field  Name: Player", "field  Address: 127.0.0.1", "button Host", "button Join", "text   Version: 1.0.0" })
            Assert.Contains(shown, screen);

        Program.Play("click Sellout");
        Assert.Equal(1, PlayerPrefs.GetInt("Sellout"));
    }

    [Fact]
    public void TheSceneHoldsEveryScript()
    {
        HashSet<Type> placed = new HashSet<Type>();
        void Walk(Transform t)
        {
            foreach (MonoBehaviour behaviour in t.GetComponents<MonoBehaviour>())
                placed.Add(behaviour.GetType());
            foreach (Transform child in t)
                Walk(child);
        }
        Walk(GameObject.Find("Scene").transform);
        Walk(Scene.Prefabs);

        // The corner modifiers other than the round one, and the empty helper, are not in the scene.
        Type[] unused = { typeof(HelperFunctions), typeof(UniformModifier), typeof(FreeModifier), typeof(OnlyOneEdgeModifier) };
        IEnumerable<Type> scripts = typeof(ClientPlayer).Assembly.GetTypes()
            .Where(type => type.IsSubclassOf(typeof(MonoBehaviour)) && !type.IsAbstract && !unused.Contains(type));
        Assert.DoesNotContain(scripts, type => !placed.Contains(type));
    }

    /// <summary>
    /// The pause menu's sliders reach their scripts, and what they set comes back the next time.
    /// </summary>
    [Fact]
    public void TheSettingsSlidersApplyAndLast()
    {
        Host();
        Program.Play("press Escape");
        Program.Play("slide Volume 0.1");
        Program.Play("slide Sensitivity 1.5");
        Program.Play("slide Resolution 2");

        VolumeManager.Singleton.mixer.GetFloat("Vol", out float volume);
        Assert.Equal((-20f, 1.5f, 2560, 1440), (volume, CameraController.sensMultiplier, Screen.width, Screen.height));

        NetworkUIManager.Singleton.LeaveClicked();
        EngineLoop.Reset();
        Scene.Build();
        Host();
        Program.Play("press Escape");
        string screen = Program.Screenshot();
        foreach (string shown in new[] { "slider Volume = 0.1", "slider Sensitivity = 1.5", "slider Resolution = 2", "text   ResolutionLabel: 2560x1440" })
            Assert.Contains(shown, screen);
    }
}
