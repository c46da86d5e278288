// The start: does the part of the host (Unity) that loads the scene and runs frames. Filled by the start issue.
public static class Program
{
    public static void Main(string[] args)
    {
    }
}
