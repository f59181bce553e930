/// <summary>
/// Log reporting singleton; the scene only makes sure it is loaded.
/// </summary>
public class LogReporter : ResourceSingleton<LogReporter>
{
}
