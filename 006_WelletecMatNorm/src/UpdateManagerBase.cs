using System;
using Welletec.MatNorm;

namespace Welletec.MatNorm
{
    /// <summary>
    /// Объект, выполняющий обновление справочников.
    /// </summary>
    public abstract class UpdateManagerBase
    {
        /// <summary>
        /// Старт выполнения задачи обновления.
        /// </summary>
        public abstract void Start();
        /// <summary>
        /// Остановка выполнения задачи обновления.
        /// </summary>
        public abstract void Stop();
        /// <summary>
        /// Ожидание завершения задачи обновления.
        /// </summary>
        public abstract void Wait();

        /// <summary>
        /// Событие изменения состояния обновления.
        /// </summary>
        public event UpdateProgressEventHandler UpdateProgress;
        /// <summary>
        /// Свойство FromVersion. Значение обновления ПО, начиная с которого осуществлялся поиск обновлений.
        /// </summary>
        internal double FromVersion { get; set; }

        /// <summary>
        /// Вызвать событие <see cref="UpdateProgress"/>.
        /// </summary>
        /// <param name="args">Параметры события.</param>
        protected void RaiseUpdateProgressEvent(UpdateProgressEventArgs args)
        {
            // The handler is copied by the null-conditional operator, so a subscriber leaving
            // concurrently does not cause a null call. When there are no subscribers, the event is
            // simply not raised.
            UpdateProgress?.Invoke(this, args);
        }
    }

    /// <summary>
    /// Параметры события <see cref="UpdateManagerBase.UpdateProgress" />.
    /// </summary>
    public class UpdateProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="stepName">Наименование текущего этапа.</param>
        /// <param name="progress">Текущий прогресс.</param>
        /// <param name="progressMax">Максимальный прогресс.</param>
        /// <param name="progressMessage">Сообщения текущего этапа.</param>
        public UpdateProgressEventArgs(string stepName, int progress, int progressMax, string progressMessage = "")
        {
            // Progress is expected to be read against ProgressMax. For example, 3 of 10 means 30
            // percent. The values are not checked here.
            StepName = stepName;
            Progress = progress;
            ProgressMax = progressMax;
            // The message defaults to an empty string, not null, when the caller omits it.
            ProgressMessage = progressMessage;
        }
        /// <summary>
        /// Свойство Progress.
        /// </summary>
        public int Progress { get; }

        /// <summary>
        /// Свойство ProgressMax.
        /// </summary>
        public int ProgressMax { get; }

        /// <summary>
        /// Свойство ProgressMessage.
        /// </summary>
        public string ProgressMessage { get; }

        /// <summary>
        /// Свойство StepName.
        /// </summary>
        public string StepName { get; }
    }
}
