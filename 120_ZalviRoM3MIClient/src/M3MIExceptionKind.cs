namespace ZalviRo.M3.MI.Client
{
    /// <summary>
    /// Kind of the exception
    /// </summary>
    public enum M3MIExceptionKind : uint
    {
        /// <summary>
        /// The uint underlying type matches the uint status codes the native calls return, so a
        /// result casts directly to this enum.
        /// </summary>
        NoError = 0, //(  0 : no error) - ignore this one.
        GeneralErrorOnInputData = 1, //failure in input data to function call;
        NoConnectionToServerExists = 2, //perform a successful restart;
        ReceiveBufferIsTooSmall = 3, //(out buffer in Mid&Max function call too small);
        NoReceiveBufferExists = 4, // perform a successful restart;
        CryptoError = 5, //File ENCIPHER.PEM could not be read, error: file not found;
        IllegalTypeOfTransaction = 6, //erroneous error from NMConsole; probably ICM interrupted. E.g. wiped.
        OtherSevereError = 7, //not likely.
        ErrorFromMvxSockAccess = 8, //transaction failed; erroneous issue?
        /// <summary>
        /// Values 9 and 10 are not defined. Casting those codes gives an unnamed enum value.
        /// </summary>
        FunctionSpecificError11 = 11, //(not used);
        FunctionSpecificError12 = 12, //(not used);
        FunctionSpecificError13 = 13, //(not used);
        FunctionSpecificError14 = 14, //(not used);
        FunctionSpecificError15 = 15, //(not used);
        FunctionSpecificError16 = 16, //(not used);
        FunctionSpecificError17 = 17, //(not used);
        FunctionSpecificError18 = 18, //(not used);
        FunctionSpecificError19 = 19, //(not used);
        Generic = 255,            //| Same as generic CE error |
        /// <summary>
        /// These values sit above 255, outside the range of the codes listed before them.
        /// </summary>
        AnotherTransactionWasStillActive = 256,
        NotConnected = 257,
        WrongThread = 258, //invalid use of MvxSockj library from a Java process;
        already_logged_in = 259 // the driver retries the transaction once on this kind
    };	
}
