namespace VELNONIA.OzData
{
    /// <summary>
    /// One range bin: Height is the range the bin stands for, Res its width, which is also the
    /// step to the bin below it.
    /// </summary>
    public class ResolutionEx
    {
        public float Height { get; set; }
        public float Res { get; set; }

        public ResolutionEx(float height, float res)
        {
            Height = height;
            Res = res;
        }
    }
}
