using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Wordpress.Client.OAuth2Client.SSD
{
    [ComVisible(true)]
    [Guid(Guids.IJsonHlp)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IJsonHlp
    {
        /// <summary>
        /// <para>A tab-separated list of names to retrieve from the Json stored in this instance,
        /// to retrieve a specific value especially from the context of COM clients.</para>
        /// <para>Example: this.Json contains:</para>
        /// <para>{"Result":{"Data":{"Subscription":{"ID":12,"Status":1,"Order":"70123432" }}}}</para>
        /// <para>using the following tab-separated list of names:</para>
        /// <para>"Result&#x9;Data&#x9;Subscription&#x9;ID" as value for the tabSeparatedNames parameter, it will return
        /// 12 (only ID element) as output.</para>
        /// </summary>
        /// <param name="tabSeparatedNames"></param>
        /// <returns></returns>
        string GetElement(string tabSeparatedNames);
        /// <summary>
        /// The Json used by this <see cref="IJsonHlp"/> instance.
        /// </summary>
        string Json { get; set; }
        /// <summary>
        /// Creates an instance from a valid Json string. If the given string is
        /// not a valid Json string, it will throw an exception.
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        IJsonHlp FromString(string json);
        /// <summary>
        /// <para>Provides an accurate JSON parsing to whoever needs it</para>
        /// </summary>
        /// <param name="json">The <see langword="string"/> containing the JSON sentence. Allowed to be <see langword="null"/> only if
        /// <see cref="FromStringFlags.AllowNullJsonString"/> is included in the options</param>
        /// <param name="flags"><para>The format for the validation of the input.</para>
        /// <para>Enabling <see cref="FromStringFlags.ThrowOnInvalidJson"/> will throw an exception if the given string is not valid JSON; otherwise <see langword="null"/> is returned.</para>
        /// <para>Enabling <see cref="FromStringFlags.AllowNullJsonString"/> will avoid throwing exception if the given parameter is <see langword="null"/></para></param>
        /// <returns></returns>
        IJsonHlp FromString(string json, FromStringFlags flags);
    }

    static partial class Guids
    {
        public const string IJsonHlp = "663C8511-74B7-4BB9-879E-082FCD2BF925";
    }
}
