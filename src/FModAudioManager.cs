/*
 * Static routines that move FMOD audio between game areas: each In method readies an area's sound
 * and its Out partner winds it down, acting through FModHandler by event and bus path. Most
 * minigame entries first call StopAllSounds, zero the music's Pause parameter and start the
 * minigame's ambience event; their exits zero Resultado and Pause and, for most, stop that
 * ambience. Where mutes are reapplied, they come from the PlayerPrefs keys ToggleMusic and
 * ToggleSfx, where a stored 1 mutes and 0 or a missing key, which GetInt reads as 0, leaves the
 * bus audible.
 */
using UnityEngine;
using UnityEngine.Playables;

public static class FModAudioManager
{
    /// <summary>
    /// Volumes go back to 1 before the mute toggles are applied; the SFX bus follows ToggleSfx just
    /// as the city object bus does.
    /// </summary>
    public static void CityIn()
    {
        FModHandler.SetEventParam("event:/MUSICAS/MusicaMundo", "Pause", 0);
        FModHandler.SetBusVolume("bus:/ObjetosCiudad", 1);
        FModHandler.SetBusVolume("bus:/MUSIC", 1);
        FModHandler.MuteBus("bus:/MUSIC", PlayerPrefs.GetInt("ToggleMusic") == 1);
        FModHandler.MuteBus("bus:/ObjetosCiudad", PlayerPrefs.GetInt("ToggleSfx") == 1);
        FModHandler.MuteBus("bus:/SFX", PlayerPrefs.GetInt("ToggleSfx") == 1);

        FModHandler.Stop("event:/UserInteface/ChestId");

    }
    /// <summary>
    /// Same as CityIn, but leaves every bus's mute state unchanged.
    /// </summary>
    public static void City2In()
    {
        FModHandler.SetEventParam("event:/MUSICAS/MusicaMundo", "Pause", 0);
        FModHandler.SetBusVolume("bus:/ObjetosCiudad", 1);
        FModHandler.SetBusVolume("bus:/MUSIC", 1);

        FModHandler.Stop("event:/UserInteface/ChestId");
    }
    /// <summary>
    /// Zeroes the fight music's Pause, keeps the city object bus at full volume and starts Grieta 2
    /// alongside the fight music.
    /// </summary>
    public static void DevourerFightIn()
    {
        FModHandler.SetEventParam("event:/MUSICAS/MusicaEncuentroDev", "Pause", 0);
        FModHandler.SetBusVolume("bus:/ObjetosCiudad", 1);
        FModHandler.Play("event:/Objetos/Grieta 2");
        FModHandler.Stop("event:/UserInteface/ChestId");
        FModHandler.Play("event:/MUSICAS/MusicaEncuentroDev");
        FModHandler.Stop("event:/UserInteface/ChestId");
    }
    public static void ConductionIn()
    {
        // Stopping the MUSIC, ObjetosCiudad and SFX buses first keeps earlier sound from carrying
        // into the minigame; the other entries that call it use the same order.
        StopAllSounds();
        FModHandler.SetEventParam("event:/MUSICAS/MusicaTaxy", "Pause", 0);
        FModHandler.Play("event:/MiniGameTaxy/Ambiente");
    }
    public static void TowerBloxIn()
    {
        StopAllSounds();
        FModHandler.SetEventParam("event:/MUSICAS/MusicaTowerBox", "Pause", 0);
        FModHandler.Play("event:/MiniGameBoxes/AmbBlox");
    }
    public static void UrbanKeeperIn()
    {
        StopAllSounds();
        FModHandler.SetEventParam("event:/MUSICAS/MusicaUrbanK", "Pause", 0);
        FModHandler.Play("event:/MiniGameUrban/AmbUrban");
    }
    public static void FlappyBirdIn()
    {
        StopAllSounds();
        FModHandler.SetEventParam("event:/MUSICAS/MusicaFlappy", "Pause", 0);
        FModHandler.Play("event:/MiniGameFlappy/AmbFlappy");
    }
    /// <summary>
    /// The only minigame entry that neither stops running sounds nor starts an ambience; it just
    /// zeroes two MusicaUno parameters.
    /// </summary>
    public static void UnoIn()
    {
        FModHandler.SetEventParam("event:/MUSICAS/MusicaUno", "Pause", 0);
        FModHandler.SetEventParam("event:/MUSICAS/MusicaUno", "Resultado", 0);
    }
    public static void HidenSeekIn()
    {
        StopAllSounds();
        FModHandler.SetEventParam("event:/MUSICAS/MusicaHideNSeek", "Pause", 0);
        FModHandler.SetEventParam("event:/MUSICAS/MusicaHideNSeek", "Resultado", 0);
        FModHandler.Play("event:/MiniGameHideNSeek/AmbHidenSeek");
    }
    public static void TubingIn()
    {
        StopAllSounds();
        FModHandler.SetEventParam("event:/MUSICAS/MusicaSewers", "Pause", 0);
        FModHandler.SetEventParam("event:/MUSICAS/MusicaSewers", "Resultado", 0);
        FModHandler.Play("event:/MiniGameSewers/AmbSewers");
    }
    /// <summary>
    /// Reapplies the saved mutes, starts the Faro ambience and music, then stops MusicaMundo so the
    /// two tracks do not run together.
    /// </summary>
    public static void FaroIn()
    {
        FModHandler.MuteBus("bus:/MUSIC", PlayerPrefs.GetInt("ToggleMusic") == 1); ;
        FModHandler.MuteBus("bus:/ObjetosCiudad", PlayerPrefs.GetInt("ToggleSfx") == 1);
        FModHandler.MuteBus("bus:/SFX", PlayerPrefs.GetInt("ToggleSfx") == 1);
        FModHandler.Play("event:/Tower/TowerAmb");
        FModHandler.Play("event:/MUSICAS/MusicaFaro");
        FModHandler.Stop("event:/MUSICAS/MusicaMundo");
    }
    /// <summary>
    /// Mutes the city object bus instead of stopping its events, unlike City2Out, and stops every
    /// SFX bus event.
    /// </summary>
    public static void CityOut()
    {
        FModHandler.SetEventParam("event:/MUSICAS/MusicaMundo", "Pause", 0);
        FModHandler.MuteBus("bus:/ObjetosCiudad", true);
        FModHandler.StopBusEvents("bus:/SFX");

    }

    public static void City2Out()
    {
        FModHandler.SetEventParam("event:/MUSICAS/MusicaMundo", "Pause", 0);
        FModHandler.StopBusEvents("bus:/ObjetosCiudad");
        FModHandler.StopBusEvents("bus:/SFX");
    }

    /// <summary>
    /// Resultado is zeroed before the fight events stop, and MusicaMundo is then started again.
    /// </summary>
    public static void DevourerFightOut()
    {
        FModHandler.SetEventParam("event:/MUSICAS/MusicaEncuentroDev", "Resultado", 0);

        FModHandler.Stop("event:/MUSICAS/MusicaEncuentroDev");
        FModHandler.Stop("event:/Objetos/Grieta 2");
        FModHandler.SetBusVolume("bus:/ObjetosCiudad", 1);
        FModHandler.Play("event:/MUSICAS/MusicaMundo");
        FModHandler.Stop("event:/UserInteface/ChestId");
        FModHandler.Stop("event:/UserInteface/ChestId");
    }
    public static void ConductionOut()
    {
        FModHandler.SetEventParam("event:/MUSICAS/MusicaTaxy", "Resultado", 0);
        FModHandler.SetEventParam("event:/MUSICAS/MusicaTaxy", "Pause", 0);

        FModHandler.StopBusEvents("bus:/SFX");
    }
    public static void TowerBloxOut()
    {
       FModHandler.SetEventParam("event:/MUSICAS/MusicaTowerBox", "Resultado", 0);
        FModHandler.SetEventParam("event:/MUSICAS/MusicaTowerBox", "Pause", 0);
        FModHandler.Stop("event:/MiniGameBoxes/AmbBlox");


        FModHandler.StopBusEvents("bus:/SFX");
    }
    public static void UrbanKeeperOut()
    {
        FModHandler.SetEventParam("event:/MUSICAS/MusicaUrbanK", "Resultado", 0);
        FModHandler.SetEventParam("event:/MUSICAS/MusicaUrbanK", "Pause", 0);
        FModHandler.Stop("event:/MiniGameUrban/AmbUrban");


        FModHandler.StopBusEvents("bus:/SFX");
    }
    /// <summary>
    /// Stops only the ambience; SFX bus events keep running, unlike TowerBloxOut and
    /// UrbanKeeperOut.
    /// </summary>
    public static void FlappyBirdOut()
    {
        FModHandler.SetEventParam("event:/MUSICAS/MusicaFlappy", "Resultado", 0);
        FModHandler.SetEventParam("event:/MUSICAS/MusicaFlappy", "Pause", 0);
        FModHandler.Stop("event:/MiniGameFlappy/AmbFlappy");
    }
    public static void UnoOut()
    {
        FModHandler.SetEventParam("event:/MUSICAS/MusicaUno", "Resultado", 0);
        FModHandler.SetEventParam("event:/MUSICAS/MusicaUno", "Pause", 0);
    }
    public static void HidenSeekOut()
    {
        FModHandler.SetEventParam("event:/MUSICAS/MusicaHideNSeek", "Resultado", 0);
        FModHandler.SetEventParam("event:/MUSICAS/MusicaHideNSeek", "Pause", 0);
        FModHandler.Stop("event:/MiniGameHideNSeek/AmbHidenSeek");
    }
    public static void TubingOut()
    {
        FModHandler.SetEventParam("event:/MUSICAS/MusicaSewers", "Resultado", 0);
        FModHandler.SetEventParam("event:/MUSICAS/MusicaSewers", "Pause", 0);
        FModHandler.Stop("event:/MiniGameSewers/AmbSewers");
    }
    /// <summary>
    /// Reverses FaroIn: stops both Faro events, restarts MusicaMundo and reapplies the saved mutes.
    /// </summary>
    public static void FaroOut()
    {
        FModHandler.Stop("event:/Tower/TowerAmb");
        FModHandler.Stop("event:/MUSICAS/MusicaFaro");
        FModHandler.Play("event:/MUSICAS/MusicaMundo");
        FModHandler.MuteBus("bus:/MUSIC", PlayerPrefs.GetInt("ToggleMusic") == 1); ;
        FModHandler.MuteBus("bus:/ObjetosCiudad", PlayerPrefs.GetInt("ToggleSfx") == 1);
        FModHandler.MuteBus("bus:/SFX", PlayerPrefs.GetInt("ToggleSfx") == 1);
    }

    /// <summary>
    /// Stops the events on the three buses used here without changing their volume or mute.
    /// </summary>
    public static void StopAllSounds()
    {
        FModHandler.StopBusEvents("bus:/MUSIC");
        FModHandler.StopBusEvents("bus:/ObjetosCiudad");
        FModHandler.StopBusEvents("bus:/SFX");
        
    }

    /// <summary>
    /// Zeroes Pause on each listed minigame music event, without stopping or starting any of them.
    /// </summary>
    public static void ResetPauseMusic() {

        FModHandler.SetEventParam("event:/MUSICAS/MusicaTaxy", "Pause", 0);

        FModHandler.SetEventParam("event:/MUSICAS/MusicaTowerBox", "Pause", 0);

        FModHandler.SetEventParam("event:/MUSICAS/MusicaUrbanK", "Pause", 0);

        FModHandler.SetEventParam("event:/MUSICAS/MusicaSewers", "Pause", 0);

        FModHandler.SetEventParam("event:/MUSICAS/MusicaFlappy", "Pause", 0);

        FModHandler.SetEventParam("event:/MUSICAS/MusicaUno", "Pause", 0);

        FModHandler.SetEventParam("event:/MUSICAS/MusicaTaxy", "Pause", 0);

        FModHandler.SetEventParam("event:/MUSICAS/MusicaHideNSeek", "Pause", 0);
    }





}
