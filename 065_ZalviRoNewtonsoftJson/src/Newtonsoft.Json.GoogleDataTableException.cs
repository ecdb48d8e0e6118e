/*
 * Exception that carries an ExceptionReason alongside its message. Constructors either take a
 * caller-supplied message or look up a default French text in a static table keyed by reason. The
 * table has one entry for each of the fourteen enum members, so a defined reason never misses in
 * the lookup. Reason has a protected setter, letting derived exceptions change it after
 * construction.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.Newtonsoft.Json
{
    public enum ExceptionReason
    {
        internal_error,
        not_modified,
        user_not_authenticated,
        unknown_data_source_id,
        access_denied,
        unsupported_query_operation,
        invalid_query,
        invalid_request,
        not_supported,
        illegal_formatting_patterns,
        other,
        not_found,
        already_exist,
        concurrency_error
    }

    public class GoogleDataTableException : Exception
    {
        public ExceptionReason Reason
        {
            get;
            protected set;
        }

        /// <summary>
        /// Keeps the given exception as InnerException; the message is the table entry for other,
        /// while Reason is set to internal_error.
        /// </summary>
        public GoogleDataTableException(Exception ex)
            : base(DEFAULT_MESSAGES[ExceptionReason.other], ex)
        {
            Reason = ExceptionReason.internal_error;
        }

        /// <summary>
        /// DEFAULT_MESSAGES is initialized before any instance constructor runs, so this lookup in
        /// the base call works; a value cast from an integer outside the enum throws
        /// KeyNotFoundException here.
        /// </summary>
        public GoogleDataTableException(ExceptionReason reason)
            : base(DEFAULT_MESSAGES[reason])
        {
            Reason = reason;
        }

        /// <summary>
        /// The caller's message is used as given, bypassing the default table.
        /// </summary>
        public GoogleDataTableException(ExceptionReason reason, string message)
            : base(message)
        {
            Reason = reason;
        }

        public GoogleDataTableException(ExceptionReason reason, string message, Exception innerException)
            : base(message, innerException)
        {
            Reason = reason;
        }

        /// <summary>
        /// Adding an enum member without an entry here makes the single-reason constructor throw
        /// KeyNotFoundException for that member.
        /// </summary>
        private static Dictionary<ExceptionReason, string> DEFAULT_MESSAGES = new Dictionary<ExceptionReason, string>
        {
            { ExceptionReason.internal_error, "Une erreur interne s'est produite." },
            { ExceptionReason.not_modified, "Les données n'ont pas été modifiées." },
            { ExceptionReason.user_not_authenticated, "Accès refusé en raison d'informations d'identification non valides." },
            { ExceptionReason.unknown_data_source_id, "La source de données n'a pas été trouvée." },
            { ExceptionReason.access_denied, "Accès refusé en raison de privilèges insuffisants." },
            { ExceptionReason.unsupported_query_operation, "" },
            { ExceptionReason.invalid_query, "" },
            { ExceptionReason.invalid_request, "La requête n'a pu aboutir en raison d'une erreur de syntaxe." },
            { ExceptionReason.not_supported, "Opération non supportée." },
            { ExceptionReason.illegal_formatting_patterns, "Modèle de mise en forme invalide." },
            { ExceptionReason.other, "Une erreur inattendue s'est produite." },
            { ExceptionReason.not_found, "Le chemin d'accès spécifié est introuvable." },
            { ExceptionReason.already_exist, "Aucune modification n'a été apportée car l'enregistrement existe déjà."},
            { ExceptionReason.concurrency_error, "L'enregistrement a déjà été modifié par un autre utilisateur."}
        };
    }
}
