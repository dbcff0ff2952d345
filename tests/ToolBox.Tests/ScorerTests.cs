/*
 * Builds Scorer instances from weighted criteria, runs CalcScores on small arrays and checks the
 * stored scores. Each score is the weighted average of the criterion scores, and each criterion
 * scores from 0 to 1. Further tests cover per-item skipping, null values and a custom score
 * setter, then the exceptions for no criteria, unknown members and values missing from a table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace ToolBox.Tests
{
    public class ScorerTests
    {
        /// <summary>
        /// Criteria find members by name, whether property or field, and the result is written to
        /// Score.
        /// </summary>
        class Item
        {
            public double Size { get; set; }
            public DateTime Date;
            public string Kind;
            public double Score;
        }

        class Row
        {
            public double? Value;
            /// <summary>
            /// The tests expect the result in this lower-case field, just as in Item's Score.
            /// </summary>
            public double score;
        }

        static Item[] Items()
        {
            return new[]
            {
                new Item { Size = 0, Date = new DateTime(2020, 1, 1), Kind = "a" },
                new Item { Size = 5, Date = new DateTime(2020, 1, 3), Kind = "b" },
                new Item { Size = 10, Date = new DateTime(2020, 1, 2), Kind = "c" },
            };
        }

        [Fact]
        public void ScoresItemsByWeightedCriteria()
        {
            var scorer = new Scorer<Item>();
            scorer.AddCriterion(new NumericCriterion("Size", 1));
            scorer.AddCriterion(new DateCriterion("Date", 1, false));
            scorer.AddCriterion(new ItemCriterion<string>("Kind", 2, new Dictionary<string, double> { { "a", 1 }, { "b", 0.5 }, { "c", 0 } }));
            // The first delegate computes shared data from all values, here their count of 3, and
            // the second scores each value with that data. Sizes 0, 5 and 10 times 3 give 0, 15
            // and 30, which divided by 10 and by 3 give 0, 0.5 and 1.
            scorer.AddCriterion(new CustomCriterion("Custom", 1, (values, items) => values.Cast<object>().Count(),
                (value, item, count) => (double)value / 10 / (int)count) { GetCritValue = item => ((Item)item).Size * 3 });
            var scored = Items();
            // The weights sum to 5. The first item gets 0 + 1 + 1·2 + 0 = 3, the second 0.5 + 0 +
            // 0.5·2 + 0.5 = 2, and the third 1 + 0.5 + 0 + 1 = 2.5; rounding to 9 digits absorbs
            // floating error.
            scorer.CalcScores(scored);

            // size 0/0.5/1, newest date last so 1/0/0.5, kind 1/0.5/0, custom 0/0.5/1
            Assert.Equal(new[] { 3.0 / 5, 2.0 / 5, 2.5 / 5 }, scored.Select(i => Math.Round(i.Score, 9)).ToArray());
        }

        [Fact]
        public void SkippedCriteriaLeaveTheirWeightOutAndNullValuesScoreForNullValue()
        {
            var scorer = new Scorer<Row>();
            scorer.AddCriterion(new NumericCriterion("Value", 1) { ScoreForNullValue = 0.25 });
            // The criterion applies only where HandleItem is true, and elsewhere its weight 3
            // drops out of the total. Value 2 is the range minimum and scores 0/1 = 0. Value 4 is
            // the maximum and scores (1 + 0·3)/4 = 0.25. The null row takes ScoreForNullValue,
            // which gives 0.25/1.
            scorer.AddCriterion(new CustomCriterion("Skip", 3, null, (value, item, data) => 0)
            {
                HandleItem = item => ((Row)item).Value == 4,
                GetCritValue = item => null,
            });
            var rows = new[] { new Row { Value = 2 }, new Row { Value = 4 }, new Row() };
            scorer.CalcScores(rows);
            Assert.Equal(new[] { 0, 0.25, 0.25 }, rows.Select(r => r.score).ToArray());

            // SetScoreValue replaces the default write; here it stores the negated score in Value.
            var descending = new Scorer<Row> { SetScoreValue = (item, score) => ((Row)item).Value = -(double)score };
            // The fixed Min and Max replace the data's own range, and false reverses the
            // direction. So 2 scores (8 − 2)/8 = 0.75, and 10, which lies above Max, is held at 0.
            descending.AddCriterion(new NumericCriterion("Value", 1, false) { Min = 0, Max = 8 });
            rows = new[] { new Row { Value = 2 }, new Row { Value = 10 } };
            descending.CalcScores(rows);
            Assert.Equal(new double?[] { -0.75, 0 }, rows.Select(r => r.Value).ToArray());
        }

        [Fact]
        public void MissingCriteriaMembersAndUnknownItemsThrow()
        {
            // A scorer without criteria throws a plain Exception.
            Assert.Throws<Exception>(() => new Scorer<Item>().CalcScores(Items()));

            var unknownMember = new Scorer<Item>();
            unknownMember.AddCriterion(new NumericCriterion("Weight", 1));
            Assert.Contains("'Weight' could not be found", Assert.Throws<Exception>(() => unknownMember.CalcScores(Items())).Message);

            // Kinds b and c are missing from the table, so scoring throws until
            // ScoreForItemNotFound gives them 0.5.
            var kinds = new ItemCriterion<string>("Kind", 1, new Dictionary<string, double> { { "a", 1 } });
            var byKind = new Scorer<Item>();
            byKind.AddCriterion(kinds);
            Assert.Throws<Exception>(() => byKind.CalcScores(Items()));
            kinds.ScoreForItemNotFound = 0.5;
            var scored = Items();
            byKind.CalcScores(scored);
            Assert.Equal(new[] { 1, 0.5, 0.5 }, scored.Select(i => i.Score).ToArray());
        }
    }
}
