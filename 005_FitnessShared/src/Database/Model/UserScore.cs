/*
 * Score and coin totals, coins spent, and an optional last-update time.
 */
using System;

namespace Fitness.Shared.Database.Model
{
    public class UserScore
    {
        public int Score { get; set; }
        public int Coins { get; set; }
        public int CoinsSpent { get; set; }
        public DateTimeOffset? UpdatedAt { get; set; }
    }
}
