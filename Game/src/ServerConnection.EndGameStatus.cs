/*
 * A small value type for the outcome of a match. It wraps the end game kind and compares equal by
 * that kind. Static instances cover each kind. An implicit conversion lets a bare kind be used
 * wherever a status is expected.
 */
using System;

public partial class ServerConnection
{
    public enum PendingMatch
    {
        Bot,
        Minigame
    }

    public struct EndGameStatus : IEquatable<EndGameStatus>
    {
        public enum EndGameType
        {
            NONE,
            WINNER,
            LOSER,
            DRAW
        }

        public static readonly EndGameStatus None = new EndGameStatus(EndGameType.NONE);
        public static readonly EndGameStatus Winner = new EndGameStatus(EndGameType.WINNER);
        public static readonly EndGameStatus Loser = new EndGameStatus(EndGameType.LOSER);
        public static readonly EndGameStatus Draw = new EndGameStatus(EndGameType.DRAW);

        /// <summary>
        /// NONE is 0, so default(EndGameStatus) equals None.
        /// </summary>
        private readonly EndGameType type;

        public EndGameStatus(EndGameType type)
        {
            this.type = type;
        }

        public EndGameType Type
        {
            get { return type; }
        }

        /// <summary>
        /// Lets a comparison such as status == EndGameType.WINNER compile by converting the kind.
        /// </summary>
        public static implicit operator EndGameStatus(EndGameType type)
        {
            return new EndGameStatus(type);
        }

        public static bool operator ==(EndGameStatus a, EndGameStatus b)
        {
            return a.type == b.type;
        }

        public static bool operator !=(EndGameStatus a, EndGameStatus b)
        {
            return a.type != b.type;
        }

        public bool Equals(EndGameStatus other)
        {
            return type == other.type;
        }

        public override bool Equals(object obj)
        {
            return obj is EndGameStatus && Equals((EndGameStatus)obj);
        }

        public override int GetHashCode()
        {
            // Hashes the enum value, which matches Equals.
            return (int)type;
        }

        public override string ToString()
        {
            return type.ToString();
        }
    }
}
