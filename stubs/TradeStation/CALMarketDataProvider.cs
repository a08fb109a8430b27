// Stand-in for TradeStation's market data provider, which cannot be had here: it serves the symbol
// records of symbols.txt beside this assembly, one a line as name|description|TAG=VALUE|...,
// and answers SearchSymbols by matching every TAG="VALUE" clause of the filter against them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TradeStation.MarketData.Common;

namespace TradeStation.MarketData.Common
{
    public class Symbol
    {
        public string Name { get; set; }
        public string Description { get; set; }
        internal Dictionary<string, string> Fields { get; set; }
    }
}

namespace TradeStation.MarketData.Interop
{
    public class CALMarketDataProvider : IDisposable
    {
        private List<Symbol> symbols;

        // The credentials are taken as they are: this stand-in signs in nowhere.
        public CALMarketDataProvider(string userId, string password, bool connect)
        {
            string file = Path.Combine(Path.GetDirectoryName(typeof(CALMarketDataProvider).Assembly.Location), "symbols.txt");
            symbols = File.ReadAllLines(file).Where(line => line.Trim() != "").Select(line => line.Split('|'))
                .Select(fields => new Symbol
                {
                    Name = fields[0],
                    Description = fields[1],
                    Fields = fields.Skip(2).Select(field => field.Split(new[] { '=' }, 2)).ToDictionary(tag => tag[0], tag => tag[1])
                }).ToList();
        }

        public List<Symbol> SearchSymbols(string filter)
        {
            if (symbols == null)
                throw new ObjectDisposedException(nameof(CALMarketDataProvider));

            var clauses = filter.Split(new[] { " AND " }, StringSplitOptions.None).Select(clause =>
            {
                Match m = Regex.Match(clause.Trim(), "^(\\d+)=\"([^\"]*)\"$");
                if (!m.Success)
                    throw new ArgumentException("Not a TAG=\"VALUE\" clause: " + clause);
                return new { Tag = m.Groups[1].Value, Pattern = "^" + Regex.Escape(m.Groups[2].Value).Replace("\\*", ".*") + "$" };
            }).ToList();

            return symbols.Where(s => clauses.All(c => s.Fields.TryGetValue(c.Tag, out string value) && Regex.IsMatch(value, c.Pattern))).ToList();
        }

        public void Dispose()
        {
            symbols = null;
        }
    }
}
