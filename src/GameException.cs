using System;

namespace Mirorio
{
    /// <summary>
    /// Thrown when a call can't be carried out; the Message names the reason.
    /// </summary>
    public class GameException : Exception
    {
        /// <summary>
        /// A failure of the connection or a lookup on this side.
        /// </summary>
        public GameException(GameExceptionState state) : base(state.ToString())
        {
        }

        /// <summary>
        /// A value that this side rejects before sending, or a refusal of the server.
        /// </summary>
        public GameException(ErrorCode errorCode) : base(errorCode.ToString())
        {
        }

        /// <summary>
        /// A value of the caller that can't be used.
        /// </summary>
        public GameException(GameExceptionKind kind) : base(kind.ToString())
        {
        }
    }

    /// <summary>
    /// Failures of the connection and of lookups.
    /// </summary>
    public enum GameExceptionState
    {
        ConnectFailed,
        NetworkConnectionReset,
        NotConnected,
        UnknownControllableName,
        UnknownUniverseGroup,
        UnknownUniverseGroupName,
        NoAutoJoinUniverseAvailable,
        ReadOnlyRadius
    }

    /// <summary>
    /// The reasons that travel in the server's refusals as one byte; the order sets each value's number.
    /// </summary>
    public enum ErrorCode
    {
        ShipInvalidName,
        InvalidParameter,
        UseOfUninitializedVariable,
        NotAlive,
        ToManyScanRequests,
        /// <summary>
        /// The account name or the password given to Login is wrong.
        /// </summary>
        LoginFailed
    }

    /// <summary>
    /// Values of the caller that can't be used.
    /// </summary>
    public enum GameExceptionKind
    {
        wrongUniverseNameExceptionInstance,
        wrongUniverseDescriptionExceptionInstance,
        wrongUnitCreationCodeExceptionInstance,
        controllableAlreadyRegisteredExceptionInstance,
        avatarSizeExceptionInstance,
        avatarEncoderNotFoundExceptionInstance,
        avatarCompressionExceptionInstance,
        controllableNotFoundExceptionInstance
    }
}
