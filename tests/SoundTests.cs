/*
 * Tests the game's sound rules by sending string commands through Game and reading the
 * SoundManager and the music AudioSource on Manager. Music plays at volume 0.7, drops to 0 while
 * muted or while a win or fail effect plays, and the mute state persists in PlayerPrefs under
 * "is_muted".
 */
using UnityEngine;
using Xunit;

public class SoundTests : GameTest
{
    static SoundManager Sound => Manager.GetComponent<SoundManager>();
    static AudioSource Music => Manager.GetComponent<AudioSource>();

    [Fact]
    public void MuteSilencesMusicAndEffectsIsSavedAndIgnoresAQuickSecondToggle()
    {
        // Two toggles in a row leave the game muted, because the second one comes too quickly and
        // is ignored.
        Sound.MuteUnMute();
        Sound.MuteUnMute();
        Assert.Equal(0f, Music.volume);
        Assert.Equal(1, PlayerPrefs.GetInt("is_muted"));
        Game.Command("PlayButtonSound");
        Assert.False(Sound.button_click_SFX.isPlaying);

        // A later toggle is accepted again, unmuting the music and clearing the saved flag.
        Game.Command("MuteUnMute");
        Assert.Equal(0.7f, Music.volume);
        Assert.Equal(0, PlayerPrefs.GetInt("is_muted"));
    }

    [Fact]
    public void EffectsSilenceTheMusicWhileTheyPlayAndButtonsClick()
    {
        Game.Command("PlayButtonSound");
        Assert.True(Sound.button_click_SFX.isPlaying);
        Game.Command("FirstVersionButton");
        Game.Command("drop 1");
        Assert.True(Sound.win_SFX.isPlaying || Sound.fail_SFX.isPlaying);
        Assert.Equal(0f, Music.volume);
        // After one waited unit, the effect has ended and the music returns to 0.7.
        Game.Command("wait 1");
        Assert.False(Sound.win_SFX.isPlaying || Sound.fail_SFX.isPlaying);
        Assert.Equal(0.7f, Music.volume);

        Game.Command("drop 1");
        Game.Command("startLevel");
        Assert.Equal(0.7f, Music.volume);
    }

    [Fact]
    public void MutingDuringAnEffectKeepsTheMusicSilentAfterIt()
    {
        Game.Command("FirstVersionButton");
        Game.Command("drop 1");
        Game.Command("MuteUnMute");
        // Once the effect ends, the music stays silent because mute was set while it played.
        Game.Command("wait 1");
        Assert.Equal(0f, Music.volume);
    }

    [Fact]
    public void AGameMutedAndClosedStartsMuted()
    {
        Game.Command("MuteUnMute");
        Game.Command("quit");
        // A fresh start reads the saved mute flag, so the music begins at 0.
        Game.Start();
        Assert.Equal(0f, Music.volume);
    }
}
