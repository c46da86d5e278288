// Stands in for the InternetReachabilityVerifier plugin: reports no verified network.
public class InternetReachabilityVerifier
{
    public enum Status
    {
        Offline,
        NetVerified
    }

    private static InternetReachabilityVerifier instance;

    public static InternetReachabilityVerifier Instance => instance ?? (instance = new InternetReachabilityVerifier());

    public Status status { get { return Status.Offline; } }
}
