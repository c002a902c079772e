namespace VELNONIA.OzVisual.Properties
{
    /// <summary>
    /// Strongly typed access to Properties/Resources.resx.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("VELNONIA.OzVisual.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string OzDetectMode_FixedIntermittent
        {
            get { return ResourceManager.GetString("OzDetectMode_FixedIntermittent", resourceCulture); }
        }

        internal static string OzDetectMode_FixedSustained
        {
            get { return ResourceManager.GetString("OzDetectMode_FixedSustained", resourceCulture); }
        }

        internal static string OzDetectMode_Sailing
        {
            get { return ResourceManager.GetString("OzDetectMode_Sailing", resourceCulture); }
        }
    }
}
