using System;

namespace GARMEREL.Lib.Chronometer
{
    /// <summary>
    /// Argumentos dos eventos de marcação do cronômetro.
    /// </summary>
    public class TimerArgs : EventArgs
    {
        #region Construtores
        public TimerArgs(TimeSpan elapsed)
        {
            Elapsed = elapsed;
        }
        #endregion

        #region Propriedades
        /// <summary>
        /// Tempo decorrido na marcação.
        /// </summary>
        public TimeSpan Elapsed { get; private set; }
        #endregion
    }
}
