using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ToolBox
{
    /// <summary>
    /// The Scorer class can be used to calculate a score for each object in a given list of objects of type T.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Scorer<T>
    {
        /// <summary>
        /// Criteria and their source members share one index; columnMembers keeps that order.
        /// </summary>
        List<ICriterion> columns = new List<ICriterion>();
        Dictionary<string, MemberInfo> columnsMI = new Dictionary<string, MemberInfo>();
        MemberInfo scoreMI = null;
        Action<object, object> setScoreValue = null;

        public Scorer()
        {
        }

        /// <summary>
        /// Adds a new scoring criteria. This needs the criteria values to be stored in a field or property with the the name of the criteria.
        /// </summary>
        public void AddCriterion(ICriterion criterion)
        {
            columns.Add(criterion);
        }

        /// <summary>
        /// Adds a new field or property info that contains the value for a specific criterion.
        /// </summary>
        public void AddMemberInfo(string name, MemberInfo mi)
        {
            columnsMI.Add(name, mi);
        }

        /// <summary>
        /// Possibility to override the way to write the score value. Default behaviour is to set an already declared
        /// field or property Score on T.
        /// </summary>
        public Action<object, object> SetScoreValue { get { return setScoreValue; } set { setScoreValue = value; } }

        /// <summary>
        /// Called after all scoring criteria are defined.
        /// The result for each individual object is stored back into the field/property called Score in the given list of items.
        /// Therefore T needs to have a field or property of name Score.
        /// </summary>
        /// <param name="items"></param>
        public void CalcScores(IEnumerable<T> items)
        {
            if (columns.Count <= 0)
                throw new Exception("No scoring criteria declared, call Scorer<T>.AddCriterion first");

            // find all criterie members once
            List<MemberInfo> columnMembers = new List<MemberInfo>();
            foreach (var c in columns)
            {
                MemberInfo mi = null;

                // A criterion with its own GetCritValue needs no member; null is stored for it so
                // indexes stay aligned.
                if (c.GetCritValue == null)
                {
                    // Members registered through AddMemberInfo take precedence over a lookup by
                    // name on T.
                    if (!columnsMI.TryGetValue(c.Name, out mi))
                    {
                        mi = (from m in typeof(T).GetMember(c.Name, BindingFlags.GetField | BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                              select m).FirstOrDefault();

                        if (mi == null)
                            throw new Exception(String.Format("'{0}' could not be found on type '{1}'", c.Name, typeof(T).Name));
                    }
                }

                columnMembers.Add(mi);
            }
            if (setScoreValue == null)
            {
                // find member that we can write the scorevalue to
                if (scoreMI == null)
                    scoreMI = (from m in typeof(T).GetMember("Score", BindingFlags.SetField | BindingFlags.SetProperty | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                               select m).FirstOrDefault();
                if (scoreMI == null)
                    scoreMI = (from m in typeof(T).GetMember("score", BindingFlags.SetField | BindingFlags.SetProperty | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                               select m).FirstOrDefault();

                if (scoreMI == null)
                    throw new Exception("Score needs to be a field or property of T");
            }

            // get all items in here
            var itemList = items.ToList();
            // An empty list leaves everything untouched, and no preview runs.
            if (!itemList.Any())
                return;

            // fill the table with raw criteria values 
            var values = new object[itemList.Count, columns.Count];
            for (int i = 0; i < itemList.Count; i++)
            {
                var item = itemList[i];
                for (int j = 0; j < columnMembers.Count; j++)
                {
                    var column = columns[j];
                    // Items a criterion skips keep a null value, which PreviewValues sees as null.
                    if (column.HandleItem == null || column.HandleItem(item))
                    {
                        var mi = columnMembers[j];
                        if (mi != null)
                            values[i, j] = GetValue(item, mi);
                        else
                            values[i, j] = columns[j].GetCritValue(item);
                    }
                }
            }

            // pass 1: analyze... 
            for (int col = 0; col < columns.Count; col++)
            {
                var column = columns[col];
                // Every criterion must see all values before scoring, since scores depend on the
                // range found here.
                column.PreviewValues(GetColumn<object>(values, col), itemList);
            }

            // pass 2: score each item and set Score member in item to result score
            for (int i = 0; i < itemList.Count; i++)
            {
                var item = itemList[i];
                double mysum = 0d;
                double myweightSum = 0d;

                for (int j = 0; j < columns.Count; j++)
                {
                    var column = columns[j];
                    if (column.HandleItem == null || column.HandleItem(item))
                    {
                        // Only criteria that handle the item add to its weight sum, so the result
                        // is a weighted mean over those; e.g. scores 0.5 and 1 with weights 1 and
                        // 3 give 0.875.
                        myweightSum += column.Weight;

                        double val = column.ScoreValue(values[i, j], item);
                        val *= column.Weight;
                        mysum += val;
                    }
                }
                // If no criterion handles the item, or the weights sum to zero, this yields NaN.
                mysum /= myweightSum;
                if (SetScoreValue != null)
                    SetScoreValue(item, mysum);
                else
                    SetValue(item, scoreMI, mysum);
            }
        }

        private static object GetValue(object obj, MemberInfo memberInfo)
        {
            if (memberInfo is PropertyInfo)
                return (memberInfo as PropertyInfo).GetValue(obj, null);
            if (memberInfo is FieldInfo)
                return (memberInfo as FieldInfo).GetValue(obj);

            throw new Exception("Invalid member info for " + memberInfo.Name);
        }

        private static void SetValue(object obj, MemberInfo memberInfo, object value)
        {
            if (memberInfo is PropertyInfo)
                (memberInfo as PropertyInfo).SetValue(obj, value, null);
            else if (memberInfo is FieldInfo)
                (memberInfo as FieldInfo).SetValue(obj, value);
            else
                throw new Exception("Invalid member info for " + memberInfo.Name);
        }

        /// <summary>
        /// Yields the given column of the table, one value per item.
        /// </summary>
        private static IEnumerable<TArr> GetColumn<TArr>(TArr[,] input, int column)
        {
            for (int i = 0; i < input.GetLength(0); i++)
                yield return input[i, column];
        }

        private static IEnumerable<TArr> GetRow<TArr>(TArr[,] input, int row)
        {
            for (int i = 0; i < input.GetLength(1); i++)
                yield return input[row, i];
        }
    }
}
