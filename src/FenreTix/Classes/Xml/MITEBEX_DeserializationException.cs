using System;
using System.Runtime.InteropServices;

using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Xml
{
    /// <summary>
    /// Raised when deserialization fails. Each constructor passes its arguments unchanged to the
    /// matching MITEBEX_ParameterException constructor, so the numeric error code, the message and any
    /// parameter name, parameter value or inner exception are all stored and handled by that base
    /// class.
    /// </summary>
    [ComVisible(true)]
    public sealed class MITEBEX_DeserializationException : MITEBEX_ParameterException
    {
        /// <summary>
        /// Inizializza una nuova istanza della <see cref="MITEBEX_DeserializationException" />
        /// </summary>
        /// <param name="code">Codice dell'errore</param>
        /// <param name="message">Messaggio di errore</param> 
        public MITEBEX_DeserializationException(long code, string message)
            : base(code, message)
        {
            
        }

        /// <summary>
        /// Inizializza una nuova istanza della <see cref="MITEBEX_DeserializationException" />
        /// </summary>
        /// <param name="code">Codice dell'errore</param>
        /// <param name="message">Messaggio di errore</param> 
        /// <param name="parameterName">Nome del parametro</param> 
        public MITEBEX_DeserializationException(long code, string message, string parameterName)
            : base(code, message, parameterName)
        {
            
        }

        /// <summary>
        /// Inizializza una nuova istanza della <see cref="MITEBEX_DeserializationException" />
        /// </summary>
        /// <param name="code">Codice dell'errore</param>
        /// <param name="message">Messaggio di errore</param> 
        /// <param name="parameterName">Nome del parametro</param> 
        /// <param name="parameterValue">Valore del parametro</param> 
        public MITEBEX_DeserializationException(long code, string message, string parameterName, object parameterValue)
            : base(code, message, parameterName, parameterValue)
        {
            
        }

        /// <summary>
        /// Inizializza una nuova istanza della <see cref="MITEBEX_DeserializationException" />
        /// </summary>
        /// <param name="code">Codice dell'errore</param>
        /// <param name="message">Messaggio di errore</param> 
        /// <param name="innerException">InnerException</param> 
        public MITEBEX_DeserializationException(long code, string message, Exception innerException)
            : base(code, message, innerException)
        {
            
        }

        /// <summary>
        /// Inizializza una nuova istanza della <see cref="MITEBEX_DeserializationException" />
        /// </summary>
        /// <param name="code">Codice dell'errore</param>
        /// <param name="message">Messaggio di errore</param> 
        /// <param name="innerException">InnerException</param> 
        /// <param name="parameterName">Nome del parametro</param> 
        public MITEBEX_DeserializationException(long code, string message, Exception innerException, string parameterName)
            : base(code, message, innerException, parameterName)
        {
            
        }

        /// <summary>
        /// Inizializza una nuova istanza della <see cref="MITEBEX_DeserializationException" />
        /// </summary>
        /// <param name="code">Codice dell'errore</param>
        /// <param name="message">Messaggio di errore</param> 
        /// <param name="innerException">InnerException</param> 
        /// <param name="parameterName">Nome del parametro</param> 
        /// <param name="parameterValue">Valore del parametro</param> 
        public MITEBEX_DeserializationException(long code, string message, Exception innerException, string parameterName, object parameterValue)
            : base(code, message, innerException, parameterName, parameterValue)
        {
            
        }
    }
}
