/// <summary>
/// Contract with a single parameterless void method, FirstInputDetected, and no state.
/// </summary>
public interface IFirstInputDetector  {
    void FirstInputDetected();
}
