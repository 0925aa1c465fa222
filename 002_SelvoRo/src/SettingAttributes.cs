/*
 * Base for every setting description, holding the key, display name, group and hint, all fixed at
 * construction and exposed read-only.
 */
using System;

    public abstract class SettingAttributes
    {
        private readonly string name;
        private readonly string verboseName;
        /// <summary>
        /// Protected and not readonly, so subclasses may reassign it.
        /// </summary>
        protected SettingType type;
        private readonly string group;
        private readonly string hint;
        private SettingDependency dependency;

        public string Name { get => name; }
        public string VerboseName { get => verboseName; }
        public SettingType Type { get => type; }
        public string Group { get => group; }
        public string Hint { get => hint; }

        public SettingAttributes(SettingType type, string name, string verboseName, string group, string hint)
        {
            this.type = type;
            this.name = name;
            this.verboseName = verboseName;
            this.group = group;
            this.hint = hint;
        }

        /// <summary>
        /// Stores a SettingDependency; a later call replaces the earlier one.
        /// </summary>
        public void SetDependency(SettingDependency dependency)
        {
            this.dependency = dependency;
        }
    }
