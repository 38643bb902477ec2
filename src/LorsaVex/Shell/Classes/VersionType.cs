namespace LorsaVex.Shell.Classes
{
    public enum VersionType
    {
        Local,
        Test,
        Good,
        Azure,
        Forced
    }
}
