namespace GalneTor
{
    // The types GameFrame and FramePrivacy name. Only FrameStudio's value is ever tested.
    public enum FrameStudio
    {
        NORMEREL_STUDIOS_DEV
    }

    public enum FrameName { }

    public enum FrameVersion { }

    public class FrameFaceBook { }
}
