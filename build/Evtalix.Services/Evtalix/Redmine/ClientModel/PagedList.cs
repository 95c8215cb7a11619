using Newtonsoft.Json;
using System.Collections.Generic;

namespace Evtalix.Redmine.ClientModel
{
    /// <summary>
    /// Разбитый по страницам список объектов
    /// </summary>
    public abstract class PagedList<T> : PagedListBase
    {
        /// <summary>
        /// Содержимое списка. Перегружать с переименованием.
        /// </summary>
        public abstract IList<T> List { get; set; }
    }
}
