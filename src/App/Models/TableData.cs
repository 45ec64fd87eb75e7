using System;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Plugin.App.Models
{
    /// <summary>
    /// A row of the tables configurator that binds a table to its Method account.
    /// </summary>
    public class TableData : ReactiveObject
    {
        /// <summary>
        /// Идентификатор столика
        /// </summary>
        [Reactive]
        public Guid Id { get; set; }
        
        /// <summary>
        /// Номер столика
        /// </summary>
        [Reactive]
        public string Number { get; set; }
        
        /// <summary>
        /// Имя столика
        /// </summary>
        [Reactive]
        public string TableName { get; set; }
        
        /// <summary>
        /// Имя секции столиков
        /// </summary>
        [Reactive]
        public string SectionName { get; set; }
        
        /// <summary>
        /// Идентификатор учетной записи столика для метода
        /// </summary>
        private string _mtdRef;
        
        /// <summary>
        /// Идентификатор учетной записи столика для метода
        /// </summary>
        public string MtdRef { 
            get { return _mtdRef; }
            // Input is trimmed, so " a1 " is stored as "a1". Null stays null, and a value of only
            // spaces becomes empty.
            set { this.RaiseAndSetIfChanged(ref _mtdRef, value?.Trim(), "MtdRef"); }
        }
    }
}
