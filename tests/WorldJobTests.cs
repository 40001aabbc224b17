/*
 * Plays the platformer worlds through the host: sign-in, the start menu, world settings, a level
 * and its story, beads and bead parts, chests with abacus locks, traps, the map, hazards,
 * per-world items, music and the daily play-time limit. Play signs in and waits through the first
 * level's story. Collect fires the player trigger on a range of beads, Drag and SetLock work the
 * lock's abacus through its touch area, and Shown reads a member's value back from the output log.
 * Many checks read singletons such as PlatformerSettings.I, SaveManager.currentSave and Timer.I
 * right after the commands, so the level must still be loaded at that point.
 */
using System;
using System.IO;
using System.Linq;
using Platformer;
using Saves;
using Sounds;
using UI;
using UnityEngine;
using Xunit;

/// <summary>
/// W1-W12 and A28 from the start program: the start menu, the world settings, a level (its story first) and what
/// happens in it, and the day's play time.
/// </summary>
public class WorldJobTests : HostTest
{
    /// <summary>Signs in and plays: the first level's story, then the level.</summary>
    string Play(string user = "anna") => SignIn(user, "wait 1", "press StartMenu.OnPlay", "wait 6");

    /// <summary>
    /// The range is inclusive: Collect(1, 4) triggers Bead1 to Bead4. Collect(1, 0) gives an empty
    /// list, so nothing is collected.
    /// </summary>
    static string[] Collect(int from, int to) => Enumerable.Range(from, to - from + 1).Select(i => "trigger Bead" + i + " Player").ToArray();

    /// <summary>Drags a lock's bead by dy pixels a move: the pointer starts on it, the first move grabs it, the second moves it.</summary>
    static string[] Drag(string bead, int dy) => new[] { "point " + bead + " LockPlane", "press Touch:AbacusNew.OnBeginDrag 0," + dy,
        "press Touch:AbacusNew.OnDrag 0," + dy, "press Touch:AbacusNew.OnDrag 0," + dy, "press Touch:AbacusNew.OnEndDrag 0,0", "point", "wait 1" };

    /// <summary>Taps the lock's beads (through its touch area) until it shows the number: each column down to nought, then its top and bottom beads.</summary>
    string SetLock(int number)
    {
        // Pads to one digit per lock column: 42 becomes 000042.
        string digits = number.ToString().PadLeft(6, '0');
        // Columns are numbered from 1 to match the C1 to C6 bead names.
        foreach (var (column, c) in LockController.Current.abacusColumns.Select((column, c) => (column, c + 1)))
        {
            // Subtracting '0' turns the digit character into its value.
            int digit = column.currentDigit, target = digits[c - 1] - '0';
            // A column that is already right is skipped, so no tap can undo it.
            if (digit == target)
                continue;
            // For example, going from 7 to 3 taps B0 (7 is 5 or more), then B3 (remainder 2), then
            // skips B0 (3 is below 5), then taps B5 (remainder 3 plus 2).
            if (digit >= 5)
                Do("point C" + c + "B0", "click Touch");
            if (digit % 5 > 0)
                Do("point C" + c + "B3", "click Touch");
            if (target >= 5)
                Do("point C" + c + "B0", "click Touch");
            if (target % 5 > 0)
                Do("point C" + c + "B" + (target % 5 + 2), "click Touch");
        }
        // Clears the pointer and gives the lock time to check its number before the screen is
        // read.
        return Do("point", "wait 0.6");
    }

    string Shown(string obj, string member)
    {
        Do("show " + obj + " " + member);
        // Takes the last log line that starts with the object's name, so an older value of the
        // same object is never read, and returns the text after " = ".
        return Output.ToString().Split('\n').Last(line => line.StartsWith(obj + " ")).Split(" = ")[1].Trim();
    }

    [Fact]
    public void W1StartMenuShowsThePlayerTheLevelsWithTheirLocksTheMissionAndExits()
    {
        string screen = SignIn("anna", "wait 1");
        Assert.Contains("Nickname: Anna Berg", screen);
        // The world's save file exists as soon as the user signs in.
        Assert.True(File.Exists(SaveManager.currentSave.file));

        screen = Do("press TabPanel.SetTabActive 0", "wait 0.1");
        // Only the first world is open; the other two are shown off, followed by a placeholder.
        Assert.Contains("Play: <Egypt>\n", screen);
        Assert.Contains("Play: <Dungeon> (off)", screen);
        Assert.Contains("Play: <Mountains> (off)", screen);
        Assert.Contains("Soon: <Coming soon>", screen);
        screen = Do("press UIPanelManager.ShowPanel StartMenu", "press StartMenu.Mission");
        Assert.Contains("Text: Collect the beads", screen);
        screen = Do("press UIPanelManager.ShowPanel StartMenu", "press StartMenu.Exit", "wait 0.5");
        Assert.Contains("[UserType]", screen);
        // Exit from the start menu also drops the current save.
        Assert.Null(SaveManager.currentSave);
    }

    [Fact]
    public void W2WorldSettingsChangeAndAreSaved()
    {
        SignIn("anna", "wait 1");
        string screen = Do("press StartMenu.Settings", "press SettingsPanel.OpenTab 0", "toggle MusicOn off", "press SettingsPanel.AddVolume -1",
            "press SettingsPanel.Apply", "press SettingsPanel.OpenTab 1", "toggle InvertY on", "press SettingsPanel.Apply",
            "press SettingsPanel.OpenTab 2", "press SettingsPanel.VSyncChange 1", "pick Quality 1", "press SettingsPanel.LanguageChange 1");
        Assert.Contains("Language: BE", screen);
        Assert.Contains("FrameRate: Off", screen);
        Assert.Contains("Quality: {Low}", screen);
        // The first Apply keeps the last tab's changes; the second closes the settings and returns
        // to the start menu.
        screen = Do("press SettingsPanel.Apply", "press SettingsPanel.Apply");
        Assert.Contains("[StartMenu]", screen);

        string saved = File.ReadAllText(SaveManager.currentSave.file);
        Assert.Contains("\"musicOn\": false", saved);
        Assert.Contains("\"inverseY\": true", saved);
        Assert.Contains("\"fpsMax\": \"off\"", saved);
        Assert.Contains("\"qualityIndex\": 1", saved);
        // One volume step down from 0.5 takes off 1/12, leaving about 0.417.
        Assert.Equal(0.5f - 1f / 12, AudioManager.MusicVolume, 3);
        // Language index 1 reaches the session as Belarusian.
        Assert.Equal(SystemLanguage.Belarusian, Session.I.Language);
    }

    [Fact]
    public void W3PlayShowsTheStoryThenTheLevelWhosePauseMenuResumesRestartsAndExitsKeepingProgress()
    {
        SignIn("anna", "wait 1");
        Assert.Contains("Text: The story of Egypt", Do("press StartMenu.OnPlay", "wait 1"));
        // Five more seconds finish the story, and the bead counter starts at 0 of 1.
        string screen = Do("wait 5");
        Assert.Contains("Count: 0 / 1", screen);
        Do(Collect(1, 2));

        screen = Do("button Menu");
        Assert.Contains("[MenuPanel]", screen);
        // The pause menu stops time, and Resume restores it.
        Assert.Equal(0f, Time.timeScale);
        // The info text shows 0 beads, because two parts do not yet make a bead.
        Assert.Contains("Message: World: Egypt / Level: 1/3 / Beads collected: 0", Do("press MenuPanel.Info"));
        screen = Do("press ConfirmPanel.Yes", "press MenuPanel.Resume");
        Assert.Contains("[GamePanel]", screen);
        Assert.Equal(1f, Time.timeScale);

        screen = Do("button Menu", "press MenuPanel.Exit", "press ConfirmPanel.Yes", "wait 0.5");
        Assert.Contains("Play: <Play>", screen);
        Do("press StartMenu.OnPlay", "wait 6");
        // Leaving and playing again keeps the collected parts: Bead1 is gone and the part count is
        // still 2.
        Assert.Null(GameObject.Find("Bead1"));
        Assert.Equal(2, PlatformerSettings.I.currentParts);
        float played = Timer.I.timer;
        Assert.Contains("Text: The story of Egypt", Do("button Menu", "press MenuPanel.Restart", "wait 0.5"));
        Assert.Contains("[GamePanel]", Do("wait 5"));
        // Restart shows the story again but keeps the play timer, which grows by at most a second.
        Assert.InRange(Timer.I.timer, played, played + 1);
    }

    [Fact]
    public void W4BeadPartsFillABeadWhileThePointerSeeksTheNearestAndTheMapButtonShakes()
    {
        Play();
        Do(Collect(1, 3));
        // Three of four parts fill three quarters of the indicator.
        Assert.Equal(0.75f, PlatformerSettings.I.gamePanel.partsIndicator.fillAmount);
        // The fourth part completes a bead, the progress animator gets Add, and the arrow turns to
        // Bead5 as the nearest one left.
        string screen = Do(Collect(4, 4).Append("wait 5").ToArray());
        Assert.Contains("Count: 1 / 1", screen);
        Assert.Equal("Add", BeadProgress.I.GetComponent<Animator>().lastTrigger);
        Assert.Equal("Bead5 (Transform)", Shown("Arrow(Clone)", "PlayerMarker._markerTarget"));
        Assert.Contains("log: ShakeMapBut", Output.ToString());
        Assert.True(GameManager.I.alarmButtons.i > 0);
    }

    [Fact]
    public void W5ChestOpensWithItsSumOnTheLockOnlyWithEnoughBeads()
    {
        Play();
        // Without a full bead, the chest does not open its panel.
        Assert.DoesNotContain("[ChestPanel]", Do("press Chest1:Chest.OnPlayerEnter", "wait 0.5"));
        Do(Collect(1, 4));
        string screen = Do("press Chest1:Chest.OnPlayerEnter", "wait 0.5");
        // The lock's sum is a number followed by two signed terms.
        Assert.Matches(@"Sum: \d+([+-]\d+){2}", screen);
        int answer = LockController.Current.correctAnswer;

        // The answer plus 100000 leaves the first column at 1 and the rest correct, so the chest
        // stays shut.
        Assert.Contains("[ChestPanel]", SetLock(answer + 100000));
        // The first column's top bead dragged up (under the pointer, over the lock's plane) goes to the bar: 1 becomes 6;
        // dragged down it leaves it again.
        Do(Drag("C1B0", 60));
        // The top bead adds 5 to the first digit, so the number grows by 500000.
        Assert.Equal(answer + 600000, LockController.Current.currentNumber);
        Do(Drag("C1B0", -60));
        Assert.Equal(answer + 100000, LockController.Current.currentNumber);
        // A drag that grabs nothing leaves the lock in drag mode; the taps that follow still set the right digits.
        Do("press Touch:AbacusNew.OnBeginDrag 0,1", "press Touch:AbacusNew.OnDrag 0,1", "press Touch:AbacusNew.OnEndDrag 0,1", "wait 1");
        screen = SetLock(answer);
        // The right number opens the chest: the treasures panel replaces the lock, the bead is
        // spent, one card piece is open and the next chest appears.
        Assert.Contains("[TreasuresPanel]", screen);
        Assert.DoesNotContain("[ChestPanel]", screen);
        Assert.Contains("Count: 0 / 1", screen);
        Assert.Single(CardsManager.I.playerCards[0], open => open);
        Assert.True(GameObject.Find("Chest2") != null);
        // The bead spent on the opened chest stays spent when the level is played again.
        Assert.Contains("Count: 0 / 1", Do("button Menu", "press MenuPanel.Exit", "press ConfirmPanel.Yes", "wait 0.5", "press StartMenu.OnPlay", "wait 6"));
    }

    [Fact]
    public void W6TrapShowsASumForItsTimeAndGivesABeadPartForTheRightAnswer()
    {
        Play();
        // After 2.2 seconds the trap has shown its sum and holds the player.
        string screen = Do("trigger Trap1 Player", "wait 2.2");
        Assert.Matches(@"Sum: \d+([+-]\d+){2}", screen);
        Assert.True(ThirdPersonCharacter.I.inTrap);
        // Six seconds later the answer field is shown, still empty.
        Assert.Contains("Answer: []", Do("wait 6"));

        int answer = UIPanelManager.I.GetPanel<TrapPanel>().GetCorrectAnswer();
        // Entering the answer on the numpad frees the player and gives one bead part.
        screen = Do("press Numpad:UINumpadInput.OnEnterSymbol " + answer, "press Numpad:UINumpadInput.OnSubmit");
        Assert.DoesNotContain("[TrapPanel]", screen);
        Assert.False(ThirdPersonCharacter.I.inTrap);
        Assert.Equal(1, PlatformerSettings.I.currentParts);
    }

    /// <summary>A wrong answer costs a bead and asks again; without beads it costs a part (if any) and lets go.</summary>
    [Theory]
    [InlineData(4, 0, 0, true)]
    [InlineData(12, 2, 0, true)]
    [InlineData(2, 0, 1, false)]
    [InlineData(0, 0, 0, false)]
    public void WrongTrapAnswerCostsABeadOrAPart(int collected, int beadsLeft, int partsLeft, bool asksAgain)
    {
        // Four parts make one bead: a wrong answer takes it and asks again. Twelve parts make
        // three beads and leave two. Two parts make no bead, so one part goes and the trap lets
        // go. With nothing collected, the trap lets go at no cost.
        Play();
        Do(Collect(1, collected));
        // The wait covers the sum's display time, so the answer field is open.
        Do("trigger Trap1 Player", "wait 8.2");
        int answer = UIPanelManager.I.GetPanel<TrapPanel>().GetCorrectAnswer();
        // Adding 1 makes the answer wrong.
        string screen = Do("set Answer " + (answer + 1), "press TrapPanel.OnSubmit", "wait 0.5");
        Assert.Equal(beadsLeft, PlatformerSettings.I.AllBeads);
        Assert.Equal(partsLeft, PlatformerSettings.I.currentParts);
        // Asking again means a new sum is shown and the player is still trapped.
        Assert.Equal(asksAgain, screen.Contains("Sum: "));
        Assert.Equal(asksAgain, ThirdPersonCharacter.I.inTrap);
    }

    [Fact]
    public void W7MapShowsThePlayerThenTheChestAndIsDraggedAndZoomed()
    {
        Play();
        Assert.Contains("[MapPanel]", Do("button Map"));
        var map = UIPanelManager.I.GetPanel<MapPanel>();
        var image = map.mapImage.rectTransform;
        // At first the only marker is the player's.
        Assert.Equal(1, map.markers.childCount);
        Assert.Equal(new Vector2(-500, -500), image.anchoredPosition);
        Do("press MapPanel.DragMap 30,20", "press MapZoom.OnScroll 0,2");
        // A drag of 30,20 moves the image from -500,-500 to -470,-480. A scroll of 2 zooms it to
        // 1.2 and sets the markers to 0.96.
        Assert.Equal(new Vector2(-470, -480), image.anchoredPosition);
        Assert.Equal(1.2f, image.localScale.x, 3);
        Assert.Equal(0.96f, map.markers.GetChild(0).localScale.x, 3);

        Do("button Map");
        Do(Collect(1, 4));
        Do("button Map");
        // Once a bead is collected, the map gains a second marker.
        Assert.Equal(2, map.markers.childCount);
    }

    [Fact]
    public void W8TeleportsCheckpointsLavaAndDeath()
    {
        Play();
        var player = ThirdPersonCharacter.I.transform;
        Do("trigger Teleport Player");
        // The teleport puts the player at 30,1,30.
        Assert.Equal(new Vector3(30, 1, 30), player.position);
        Assert.Contains("[BlackScreen]", Do("trigger Checkpoint Player", "trigger Lava Player"));
        string screen = Do("wait 2");
        // The checkpoint is taken before the lava, so after the black screen the player comes back
        // at the checkpoint's 15,1,15 with one life fewer.
        Assert.Equal(new Vector3(15, 1, 15), player.position);
        Assert.Contains("Lives: x2", screen);
        Assert.Contains("Lives: x x", Do("trigger Lava Player", "wait 2", "trigger Lava Player", "wait 2"));
        // The fourth fall into lava brings back the level's story.
        Assert.Contains("Text: The story of Egypt", Do("trigger Lava Player", "wait 2"));
    }

    [Fact]
    public void W9BulletsChangeInTheMountainsAndThePotionShrinksAndGrowsInTheDungeon()
    {
        SignIn("anna", "wait 1");
        // lastWorldIndex is raised to 2 before the level tab opens, so the third and second level
        // items can be played.
        SaveManager.currentSave.lastWorldIndex = 2;
        string screen = Do("press TabPanel.SetTabActive 0", "wait 0.1", "press Level(Clone)#3:LevelItemView.Play", "wait 6");
        Assert.Contains("Bullet: <Bullet>", screen);
        var player = ThirdPersonCharacter.I;
        // E switches to cold bullets with no ice shots shown. Fire1 then leaves exactly one
        // bullet, and E switches back.
        Assert.Contains("IceShots: 0", Do("key E"));
        Assert.Equal(TypeBullet.Cold, player.bulletPref.typeBullet);
        Do("button Fire1");
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Bullet>());
        Do("key E");
        Assert.Equal(TypeBullet.Default, player.bulletPref.typeBullet);

        Do("button Menu", "press MenuPanel.Exit", "press ConfirmPanel.Yes", "wait 0.5");
        Assert.Contains("[GamePanel]", Do("press TabPanel.SetTabActive 0", "wait 0.1", "press Level(Clone)#2:LevelItemView.Play", "wait 6"));
        Assert.Contains("Potion: <Potion>", Do("trigger Potion Player"));
        Do("button Potion", "wait 2");
        // The potion shrinks the player to a quarter. Pressing it again and waiting brings the
        // player back to full size and removes the potion button.
        Assert.Equal(0.25f, ThirdPersonCharacter.I.transform.localScale.x, 3);
        screen = Do("button Potion", "wait 6");
        Assert.Equal(1f, ThirdPersonCharacter.I.transform.localScale.x, 3);
        Assert.DoesNotContain("Potion:", screen);
    }

    [Fact]
    public void W10LastChestShowsTheEarnedCardWithItsToolsAndTheLevelTotals()
    {
        Play();
        // Twelve parts make three beads, one for each chest.
        Do(Collect(1, 12));
        string screen = "";
        for (int chest = 1; chest <= 3; chest++)
        {
            Do("press Chest" + chest + ":Chest.OnPlayerEnter", "wait 0.5");
            // Each chest's lock is set to its own answer, and the last chest ends the level on the
            // cards panel.
            screen = SetLock(LockController.Current.correctAnswer);
        }
        Assert.Contains("[CardsPanel]", screen);
        Assert.Contains("Beads: 3", screen);
        Assert.DoesNotContain("CardLock", screen);
        var card = UIPanelManager.I.GetPanel<CardsPanel>().cardView;
        Assert.Equal("Sphinx", card.cardImage.sprite.name);
        Assert.Equal(new[] { "compass", "lamp", "key" }, card.icons.Take(3).Select(icon => icon.sprite.name));
        // Finishing the level moves lastWorldIndex to 1.
        Assert.Equal(1, SaveManager.currentSave.lastWorldIndex);
    }

    [Fact]
    public void W11DebugPanelGivesSuperUsersItsActions()
    {
        Play();
        string screen = Do("button Debug");
        Assert.Contains("VSync: ( )", screen);
        // An ordinary user gets the debug panel without its actions.
        Assert.DoesNotContain("AddBeads", screen);
        // The level and the start menu are left before the second sign-in.
        Do("button Debug", "button Menu", "press MenuPanel.Exit", "press ConfirmPanel.Yes", "wait 0.5", "press StartMenu.Exit", "wait 0.5");

        Play("tester@test.example");
        Do("button Debug", "press DebugPanel.Save");
        Do(Collect(1, 5));
        // Load brings back the state saved before the five parts were collected: no bead and an
        // empty indicator.
        Assert.Contains("Count: 0 / 1", Do("press DebugPanel.Load"));
        Assert.Equal(0f, PlatformerSettings.I.gamePanel.partsIndicator.fillAmount);
        Do("button Debug", "pick Quality 1", "slide ViewDistance 300", "press DebugPanel.AddBeads", "set X 5", "set Z 7", "press DebugPanel.PlayerToPosition");
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.Equal("300", Shown("FreeLook", "CinemachineFreeLook.m_Lens.FarClipPlane"));
        Assert.Equal(30, PlatformerSettings.I.AllBeads);
        // AddBeads brings the beads to 30, and the typed position 5,7 is applied with Y set to 0.
        Assert.Equal(new Vector3(5, 0, 7), ThirdPersonCharacter.I.transform.position);

        // Debug is pressed twice to close and reopen the panel while the trap's sum is shown.
        // CrackTrap then answers the trap and gives a part.
        Do("trigger Trap1 Player", "wait 8.2", "button Debug", "button Debug", "press DebugPanel.CrackTrap");
        Assert.Equal(1, PlatformerSettings.I.currentParts);
        screen = Do("press Chest1:Chest.OnPlayerEnter", "wait 0.5", "button Debug", "button Debug");
        // The crack button's label carries the lock's answer.
        Assert.Contains("CrackChest: <Решить сундук (" + LockController.Current.correctAnswer + ")>", screen);
        Assert.Contains("[TreasuresPanel]", Do("press DebugPanel.CrackChest", "wait 2"));
        Assert.Contains("[CardsPanel]", Do("press DebugPanel.CompleteLevel"));
    }

    [Fact]
    public void W12EachLevelPlaysItsMusicAndEffectsVaryTheirPitch()
    {
        Play();
        var music = AudioManager.I.musicSource;
        Assert.Equal("egypt_music", music.clip.name);
        Do("press SoundController.Jump");
        float pitch = GameObject.Find("OtherSounds").GetComponent<AudioSource>().pitch;
        // The jump's pitch falls within 0.8 to 1.1.
        Assert.InRange(pitch, 0.8f, 1.1f);
        Do("trigger Bead1 Player");
        Assert.True(GameObject.Find("BeadCollect").GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void A28DailyPlayTimeWarnsThenEndsPlayUntilTomorrow()
    {
        string screen = Play("boris");
        // This user's daily limit is one minute, and the level starts with 59 seconds left.
        Assert.Contains("Text: 59 seconds of play time left", screen);
        screen = Do("wait 60");
        Assert.Contains("Message: Your play time for today (1 min) is over. Come back tomorrow!", screen);
        // The time-over message has only a Yes button, and confirming it ends the level.
        Assert.DoesNotContain("No: <No>", screen);
        Do("press ConfirmPanel.Yes", "wait 0.5");
        Assert.Null(GameManager.I);

        screen = Do("press UIPanelManager.ShowPanel StartMenu", "press StartMenu.OnPlay");
        // Playing again the same day is refused with the same message.
        Assert.Contains("Message: Your play time for today (1 min) is over.", screen);
        Assert.Contains("[StartMenu]", Do("press ConfirmPanel.Yes"));
        // Setting the save's date to yesterday starts a new day, so the story plays again.
        SaveManager.currentSave.today = DateTime.Today.AddDays(-1).ToString(System.Globalization.CultureInfo.InvariantCulture);
        Assert.Contains("The story of Egypt", Do("press UIPanelManager.ShowPanel StartMenu", "press StartMenu.OnPlay", "wait 0.5"));
    }

    [Fact]
    public void A28TestersPlayOnPastTheLimit()
    {
        Play("tester@test.example");
        // The tester also gets the time-over popup after 60 seconds, but Yes keeps the level
        // running and restarts the timer near 0.
        Assert.Contains("[Confirm]", Do("wait 60"));
        string screen = Do("press ConfirmPanel.Yes");
        Assert.Contains("[GamePanel]", screen);
        Assert.InRange(Timer.I.timer, 0f, 1f);
    }
}
