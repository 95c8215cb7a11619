using Newtonsoft.Json;

namespace Evtalix.Redmine.ClientModel
{
    /// <summary>
    /// Информация о разушрахованном списке объектов
    /// </summary>
    public class PagedListBase
    {
        /// <summary>
        /// Количество выводимых объектов
        /// </summary>
        [JsonProperty("limit")]
        public int limit { get; set; }

        /// <summary>
        /// Номер первого выводимого объекта 
        /// </summary>
        [JsonProperty("offset")]
        public int offset { get; set; }

        /// <summary>
        /// Общее количество объектов
        /// </summary>
        [JsonProperty("total_count")]
        public int total_count { get; set; }
    }
}
