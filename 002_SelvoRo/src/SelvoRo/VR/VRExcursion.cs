using Newtonsoft.Json;
using UnityEngine;


namespace SelvoRo.VR
{
    /// <summary>
    /// This holds guided-tour data loaded from the content service; the JSON names are set by the
    /// JsonProperty attributes.
    /// </summary>
    [System.Serializable]
    public class VRExcursion 
    {
        /// <summary>
        /// ID экскурсии
        /// </summary>
        [JsonProperty("id")]
        public string Id;
        /// <summary>
        /// Название экскурсии
        /// </summary>
        [JsonProperty("name")]
        public string Name;
        /// <summary>
        /// Описание экскурсии
        /// </summary>
        [JsonProperty("description")]
        public string Description;
        /// <summary>
        /// Примерное время прохода экскурсии
        /// </summary>
        [JsonProperty("estimated_time")]
        public int EstimatedTime;
        /// <summary>
        /// Иконка экскурсии
        /// </summary>
        [JsonProperty("photo")]
        public string Icon;
        /// <summary>
        /// full = 1 - полная экскурсия, full = 0 - краткая экскурсия
        /// </summary>
        [JsonProperty("full")]
        public int Type;
        /// <summary>
        /// ID теста для данной экскурсии
        /// </summary>
        [JsonProperty("quiz_id")]
        public string QuizID;
        /// <summary>
        /// Идентификатор языка, на котором создавалась эта экскурсия
        /// </summary>
        [JsonProperty("language_id")]
        public int LanguageID;
        /// <summary>
        /// Данные о панорамах, что входят в текущую экскурсию
        /// </summary>
        [JsonProperty("panorama")]
        public VRExcursionUnit[] VRExcursionUnits;
    }
    /// <summary>
    /// Информация о панораме, которая входит в текущую экскурсию
    /// </summary>
    [System.Serializable]
    public class VRExcursionUnit
    {
        /// <summary>
        /// ID панорамы, что является однозначной для каждой экскурсии
        /// </summary>
        [JsonProperty("pan_id")]
        public string ExcursionID;
        /// <summary>
        /// Путь к аудиофайлу, в котором содержится озвучка
        /// </summary>
        [JsonProperty("audio_file")]
        public string PathToAudioClip;
        /// <summary>
        /// ID экспоната, что отображается на данной панораме
        /// </summary>
        [JsonProperty("exhibit_id")]
        public int ExhibitId;
        /// <summary>
        /// Начальный угол обзора для данной панорамы в данной экскурсии
        /// </summary>
        [JsonProperty("panoramaInitialAngle")]
        public float? InitialAngleInExcursion;
    }
}
