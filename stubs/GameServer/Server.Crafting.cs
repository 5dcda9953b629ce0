// Stand-in for the game server's crafting: loot items made from their recipes.
using System.Collections.Generic;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>
        /// Recipes by crafted loot id: ingredient id and count, as the client's GameEntryManager
        /// shows them (LootEntry.CraftPrice). Ids 0 to 3 are base items and cannot be crafted.
        /// </summary>
        public static readonly Dictionary<byte, Dictionary<byte, int>> Recipes = MakeRecipes();

        private static Dictionary<byte, Dictionary<byte, int>> MakeRecipes()
        {
            int[][] table =
            {
                new[] { 4, 0, 2, 1, 3 },
                new[] { 5, 0, 1, 2, 2, 3, 2 },
                new[] { 6, 0, 2, 3, 3 },
                new[] { 7, 3, 2, 1, 3 },
                new[] { 8, 0, 1, 2, 2, 3, 2 },
                new[] { 9, 0, 1, 2, 2, 1, 2 },
                new[] { 10, 8, 1, 6, 1, 5, 1, 9, 1 },
                new[] { 11, 1, 4, 7, 1, 2, 4, 3, 2 },
                new[] { 12, 6, 1, 7, 2, 3, 4 },
                new[] { 13, 4, 2, 7, 4, 1, 1 },
                new[] { 14, 4, 1, 6, 2, 2, 4 },
                new[] { 15, 0, 2, 4, 1, 8, 1, 9, 2 },
                new[] { 16, 6, 1, 8, 2, 9, 1 },
                new[] { 17, 10, 1, 9, 2, 6, 8 },
                new[] { 18, 11, 1, 2, 4, 15, 2 },
                new[] { 19, 10, 1, 5, 3, 3, 8, 2, 8 },
                new[] { 20, 10, 1, 3, 4, 8, 2, 16, 1 },
                new[] { 21, 14, 1, 11, 1, 12, 1, 8, 2 },
                new[] { 22, 13, 2, 11, 1, 3, 8 },
            };
            Dictionary<byte, Dictionary<byte, int>> recipes = new Dictionary<byte, Dictionary<byte, int>>();
            foreach (int[] row in table)
            {
                Dictionary<byte, int> recipe = new Dictionary<byte, int>();
                for (int i = 1; i + 1 < row.Length; i += 2)
                {
                    recipe[(byte)row[i]] = row[i + 1];
                }
                recipes[(byte)row[0]] = recipe;
            }
            return recipes;
        }

        /// <summary>
        /// Spends the recipe's loot and adds one crafted item; answers the changed counts. A
        /// recipe the account cannot pay is refused with its unchanged counts.
        /// </summary>
        void Handle(Session s, CCraftLoot cmd)
        {
            Account account = FindAccount(s.AccountId);
            Dictionary<byte, int> recipe;
            if (account == null || !Recipes.TryGetValue(cmd.LootId, out recipe))
            {
                return;
            }
            SLoot answer = new SLoot();
            if (HasLoot(account, recipe))
            {
                SpendLoot(account, recipe);
                account.Loot[cmd.LootId] = account.GetLoot(cmd.LootId) + 1;
                AddAchievementProgress(account, Catalogue.AchievementCraft, 1);
            }
            else
            {
                Log("craft of " + cmd.LootId + " refused: loot short");
            }
            foreach (byte id in recipe.Keys)
            {
                answer.Loot[id] = account.GetLoot(id);
            }
            answer.Loot[cmd.LootId] = account.GetLoot(cmd.LootId);
            s.Send(answer);
        }
    }
}
