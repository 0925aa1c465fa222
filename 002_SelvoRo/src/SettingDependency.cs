    /// <summary>
    /// Pairs a valued setting with an object value; both are public fields filled by the
    /// constructor.
    /// </summary>
    public class SettingDependency
    {
        public ValuableSettingAttributes target;
        public object value;

        public SettingDependency(ValuableSettingAttributes target, object value)
        {
            this.target = target;
            this.value = value;
        }
    }
