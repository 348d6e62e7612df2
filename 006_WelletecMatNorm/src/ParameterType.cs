using System.Runtime.Serialization;

namespace Welletec.MatNorm
{
    /// <summary>
    /// Тип расчётного параметра
    /// </summary>
    [DataContract(Name = "MnParameterType")]
    public enum ParameterType
    {
        /// <summary>
        /// The numbers are part of the DataContract "MnParameterType"; renumbering or reusing one
        /// changes how stored values are read.
        /// </summary>
        Unknown = 0,         //! не определён 
        FromGuide = 1,       //! из списка МН
        Constant = 2,        //! константа
        User = 3,            //! ввод польз
        Tabled = 4,          //! из таблицы
        Calculated = 5,      //! расчетный
        Text = 6            //! ввод строки текста
    }

    /// <summary>
    /// Called with the sender and UpdateProgressEventArgs to report progress.
    /// </summary>
    public delegate void UpdateProgressEventHandler(object sender, UpdateProgressEventArgs args);
}
