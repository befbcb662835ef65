// Stand-in for Cinemachine.CinemachineBasicMultiChannelPerlin (Cinemachine): noise stage; no shake is simulated.
namespace Cinemachine
{
    /// <summary>Camera noise stage; present so it can be looked up, adds no motion.</summary>
    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
    }
}
