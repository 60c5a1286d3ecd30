/*
 * Holds two parallel sequences from a transformation run: Indexes gives a title per document and
 * Htmls the matching HTML, in the same order.
 */
using System;
using System.Collections.Generic;

namespace XmlToHtmlReader
{
    public class TransformationResult
    {
        private readonly Tuple<IEnumerable<string>, IEnumerable<string>> _list;

        public TransformationResult(IEnumerable<string> index, IEnumerable<string> htmls)
        {
            // Both sequences are kept as passed in, and nothing checks that their lengths match.
            _list = Tuple.Create(index, htmls);
        }

        public IEnumerable<string> Indexes
        {
            get
            {
                return _list.Item1;
            }
        }

        public IEnumerable<string> Htmls
        {
            get
            {
                return _list.Item2;
            }
        }
    }
}
