namespace VELNONIA.OzData
{
    /// <summary>
    /// The three receiving channels. The files name them three ways (CH266, Ch266, IR ...); the
    /// names of one channel share its value.
    /// </summary>
    public enum OzChannelType
    {
        CH266 = 0,
        Ch266 = CH266,
        IR = CH266,

        CH289 = 1,
        Ch289 = CH289,
        VIS = CH289,

        CH316 = 2,
        Ch316 = CH316,
        UV = CH316,
    }
}
