using System;

namespace Flux.Data
{
    /// <summary>
    /// One wind profile: the samples of one acquisition, ordered by ascending range.
    /// </summary>
    public class WindProfileData
    {
        public DateTime AcquiredAt { get; set; }

        public WindSimpleData[] ProfileData { get; set; }
    }
}
