/*
 * Applies FMOD settings: the two setters store event paths, bus paths and a volume, and Execute
 * sets each event's "Pause" parameter to 0 and each bus to that volume.
 */
using System;

[Serializable]
public class SoundsModule : MinigameUIModule
{
    public string[] _EventsParams { get; private set; }
    public string[] _Buses { get; private set; }
    public float _BusesVolume { get; private set; }

    public SoundsModule(string moduleName) : base(moduleName)
    {

    }
    
    public override void Execute()
    {
        // Both setters must run first; otherwise these arrays are null and Length throws.
        for(int i = 0; i < _EventsParams.Length; i++)
        {
            FModHandler.SetEventParam(_EventsParams[i], "Pause", 0f);
        }
        
        for(int i = 0; i < _Buses.Length; i++)
        {
            FModHandler.SetBusVolume(_Buses[i], _BusesVolume);
        }
    }

    public override void Execute(string specialID)
    {
        // "True" applies the stored settings, "False" does nothing, and any other ID is played as
        // an event.
        if(specialID == true.ToString())
            Execute();
        else if(specialID == false.ToString())
        { }
        else
        {
            FModHandler.Play(specialID);
        }
    }


    public void SetEventsParams(params string[] eventsParams){ _EventsParams = eventsParams; }

    public void SetBusesVolume(float volume, params string[] buses)
    {
        _BusesVolume = volume;
        _Buses = buses;
    }
}
