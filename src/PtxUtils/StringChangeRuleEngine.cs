using System;
using System.Collections.Generic;
using System.Linq;

namespace PtxUtils
{
	/// <summary>
	/// Rule-based approach to analyzing and manipulating strings. Initially built as an approach to diacritization,
	/// currently appears to be more general.
	/// </summary>
	public class StringChangeRuleEngine
	{
		public bool CreateNoChangeRules { get { return createNoChangeRules; } set { createNoChangeRules = value; } }

		private const int maxContext = 4;
		private const int maxNoChange = 4;
		private const int minNoChange = 2;

		private readonly string context;
		private readonly Dictionary<string, string> cases = new Dictionary<string, string>();

		private readonly Dictionary<Rule, RuleStat> ruleMap = new Dictionary<Rule, RuleStat>();
		private List<RuleStat> ruleStats = new List<RuleStat>();

		private bool createNoChangeRules = true;

		public StringChangeRuleEngine()
		{
			context = new string(' ', maxContext);
		}

		/// <summary>
		/// Builds the change rules to go from a string to another.
		/// </summary>
		private IEnumerable<Rule> MakeRules(string input, string output)
		{
			// This method uses DiffEngine to discover the exact changes from one string to
			// another and then builds rules that can be used to solve other strings
			var diffs = DiffEngine.Diff(input.ToCharArray(), output.ToCharArray());

			var changes = new List<Change>();

			diffs.Add(new DiffEngine.Item(input.Length, output.Length, 0, 0));

			// Iterate all the changes.
			for (var i = 0; i < diffs.Count - 1; i++) // Last item is a dummy to shorten this code and will not generate changes
			{
				changes.Add(new Change
				            {
					            Find = input.Substring(diffs[i].StartA, diffs[i].deletedA),
					            Replace = output.Substring(diffs[i].StartB, diffs[i].insertedB),
					            Index = diffs[i].StartA,
					            ContextBefore = i > 0 ? diffs[i].StartA - diffs[i - 1].StartA - diffs[i - 1].deletedA : diffs[i].StartA,
					            ContextAfter = diffs[i + 1].StartA - diffs[i].StartA - diffs[i].deletedA,
				            });
			}

			// Mashup changes. If the source text doesn't change between the two changes, mash them up
			var changesMashup = new List<Change>();
			foreach (var change in changes)
			{
				if (changesMashup.Count > 0)
				{
					var lastChange = changesMashup[changesMashup.Count - 1];
					var noChangeLength = (change.Index - lastChange.Index) - lastChange.Find.Length;
					if (noChangeLength < minNoChange)
					{
						var noChange = input.Substring(change.Index - noChangeLength, noChangeLength);
						lastChange.Find = lastChange.Find + noChange + change.Find;
						lastChange.Replace = lastChange.Replace + noChange + change.Replace;
						lastChange.ContextAfter = change.ContextAfter;
						continue;
					}
				}
				changesMashup.Add(change);
			}
			changes = changesMashup;

			if (createNoChangeRules)
			{
				// Create no-change rules. Whenever the input stays the same between changes, for learning purposes we need rules
				// that inform the solver we need to go past this part of the input.
				for (var i = 0; i < diffs.Count; i++)
				{
					var unchangedInputIndex = i > 0 ? diffs[i - 1].StartA + diffs[i - 1].deletedA : 0;
					var unchangedInputLength = diffs[i].StartA - unchangedInputIndex;
					if (unchangedInputLength >= minNoChange)
					{
						var unchanged = input.Substring(unchangedInputIndex, unchangedInputLength);
						changes.Add(new Change { Find = unchanged, Replace = unchanged, Index = unchangedInputIndex});
					}
				}
			}

			// Generate rules from the changes. A rule has a context, an input and an output. The context is used to decide what
			// rule to use (a longer context is preferrable), the input states what the input is, the output states what the rule
			// replaces the input with.
			var rules = new HashSet<Rule>();
			foreach (var change in changes)
			{
				// Change between the input and output
				if (change.Find != change.Replace)
				{
					for (var contextStart = 0; contextStart <= Math.Min(maxContext, change.ContextBefore); contextStart++)
					{
						for (var contextEnd = 0; contextEnd <= Math.Min(maxContext, change.ContextAfter); contextEnd++)
						{
							if (change.Index - contextStart < maxContext - 1) continue; // Don't shorten the context past the context length
							if (change.Index + change.Find.Length + contextEnd > (input.Length - maxContext + 1)) continue;
							var contextBefore = input.Substring(change.Index - contextStart, contextStart);
							var contextAfter = input.Substring(change.Index + change.Find.Length, contextEnd);
							var find = contextBefore + change.Find + contextAfter;
							var replace = contextBefore + change.Replace + contextAfter;
							if (find.Trim().Length == 0) continue; // Nothing in context or change
							rules.Add(new Rule(find, replace));
						}
					}
				}
				else // No change between the input and output, for no-op purposes create shorter rules
				{
					for (var length = minNoChange; length <= maxNoChange; length++)
					{
						for (var j = 0; j <= change.Find.Length - length; j++)
						{
							var noChange = input.Substring(j + change.Index, length);
							if (noChange.Trim().Length == 0) continue; // Nothing in no-change
							rules.Add(new Rule(noChange, noChange));
						}
					}
				}
			}
			return rules;
		}

		/// <summary>
		/// Removes a rule from the set we can use to change a string. Can be used to inject/remove human knowledge
		/// </summary>
		public void RemoveRule(string rule)
		{
			rule = context + rule + context;
			cases.Remove(rule);
		}

		/// <summary>
		/// Attempts to change a string using all the rules that we've learned
		/// </summary>
		public string ApplyRules(string input)
		{
			input = context + input + context;

			if (cases.TryGetValue(input, out var found))
			{
				return found.Trim();
			}

			// Fragments used within, making sure already modified pieces don't get modified again
			var fragments = new List<Fragment> { new Fragment(input, false) };
			RuleStat ruleApplied;
			do
			{
				ruleApplied = ApplyRules(fragments);
			} while (ruleApplied != null);

			found = string.Join(null, fragments.Select(f => f.String)).Trim();
			return found;
		}

		/// <summary>
		/// Train the engine with an expected input and output. Call this before calling FinishTraining()
		/// or EstimateSuccessRate().
		/// </summary>
		public void Train(string input, string output)
		{
			input = context + input + context;
			output = context + output + context;
			cases[input] = output;

			if (input != output || createNoChangeRules)
			{
				// Build rules from the true input to the target output
				foreach (var rule in MakeRules(input, output))
				{
					// Find an existing rule
					if (!ruleMap.TryGetValue(rule, out var ruleStat))
					{
						// Create a new rule
						ruleStat = new RuleStat { Rule = rule };
						// The current input is counted by the loop below.
						foreach (var inputCase in cases.Keys)
						{
							if (inputCase != input && StringUtils.FastIndexOf(inputCase, rule.Find) >= 0) ruleStat.ApplicableCount++;
						}
						ruleMap[rule] = ruleStat;
					}

					ruleStat.AppliedCount++;
				}
			}

			foreach (var ruleStat in ruleMap.Values)
			{
				if (StringUtils.FastIndexOf(input, ruleStat.Rule.Find) >= 0) ruleStat.ApplicableCount++;
			}
		}

		/// <summary>
		/// Call this after all Train() calls in order to stop training
		/// </summary>
		public void FinishTraining()
		{
			foreach (var ruleStat in ruleMap.Values.ToList())
			{
				if (ruleStat.ApplicableCount > 10 && // Only prune really useless rules. It is useful to experiment with top rules
						ruleStat.AppliedCount < 3)
				{
					ruleMap.Remove(ruleStat.Rule);
				}
			}

			ruleStats = ruleMap.Values.Where(rs => rs.Score >= 0.5).ToList();
			ruleStats.Sort();
		}

		/// <summary>
		/// Estimate the success rate of the rules. This is very slow. 0 is the worst, 1 is the best
		/// </summary>
		public double EstimateSuccessRate()
		{
			if (cases.Count == 0) return 1;
			var random = new Random();
			var caseList = cases.Keys.ToList();
			const int limit = 100;
			double success = 0;
			for (var i = 0; i < limit; i++)
			{
				var testCase = caseList[random.Next(caseList.Count)];
				// The case is set aside while it is solved, so that the rules answer it.
				var expected = cases[testCase];
				cases.Remove(testCase);
				if (expected.Trim() == ApplyRules(testCase.Trim())) success += 1.0 / limit;
				cases[testCase] = expected;
			}

			if (success > 1) return 1;
			return success;
		}

		/// <summary>
		/// Rules can end up being too powerful to use, so removing them can help with a solving accuracy
		/// </summary>
		public void FilterRules(Func<Rule, bool> where)
		{
			ruleStats = ruleStats.Where(rs => where(rs.Rule)).ToList();
		}

		private RuleStat ApplyRules(List<Fragment> fragments)
		{
			for (var fragI = 0; fragI < fragments.Count; fragI++)
			{
				var fragment = fragments[fragI];
				if (fragment.Processed) continue;
				foreach (var ruleStat in ruleStats)
				{
					var index = StringUtils.FastIndexOf(fragment.String, ruleStat.Rule.Find);
					if (index == -1) continue;

					fragments.RemoveAt(fragI);

					// Insert the part of the string after the rule (but keep the fragment set to processed false)
					var after = index + ruleStat.Rule.Find.Length;
					if (after < fragment.String.Length)
					{
						fragments.Insert(fragI, new Fragment(fragment.String.Substring(after), false));
					}

					// Insert the replacement
					fragments.Insert(fragI, new Fragment(ruleStat.Rule.Replace, true));

					// Insert the part of the string before the rule (but keep the fragment set to processed false)
					if (index > 0)
					{
						fragments.Insert(fragI, new Fragment(fragment.String.Substring(0, index), false));
					}

					return ruleStat;
				}
			}

			return null;
		}

		private sealed class Change
		{
			public int Index;
			public string Find;
			public string Replace;
			public int ContextBefore;
			public int ContextAfter;
		}

		public sealed class Rule
		{
			public readonly string Find;
			public readonly string Replace;

			public Rule(string find, string replace)
			{
				Find = find;
				Replace = replace;
			}

			public override bool Equals(object obj)
			{
				var other = obj as Rule;
				return other != null && other.Find == Find && other.Replace == Replace;
			}

			public override int GetHashCode()
			{
				return Find.GetHashCode() + Replace.GetHashCode();
			}

			public override string ToString()
			{
				return string.Format("'{0}'=>'{1}'", Find, Replace);
			}
		}

		private sealed class RuleStat : IComparable<RuleStat>
		{
			public Rule Rule;
			public int AppliedCount;
			public int ApplicableCount;
			public double Score { get { return (double)AppliedCount / (ApplicableCount + 1); } }
			public int Priority { get { return Rule.Find.Length; } }

			public override string ToString()
			{
				return string.Format("{0} {1}/{2}", Rule, AppliedCount, ApplicableCount);
			}

			public int CompareTo(RuleStat other)
			{
				// Prefer longer finds
				var c = other.Priority.CompareTo(Priority);
				if (c != 0) return c;

				// Prefer more commonly applied rules
				return other.Score.CompareTo(Score);
			}
		}

		/// <summary>
		/// Used in the ApplyRules to keep track of the current text being processed
		/// </summary>
		private sealed class Fragment
		{
			public readonly string String;
			public readonly bool Processed;

			public Fragment(string str, bool processed)
			{
				String = str;
				Processed = processed;
			}
		}
	}
}
