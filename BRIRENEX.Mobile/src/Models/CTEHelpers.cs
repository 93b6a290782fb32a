/*
 * Plain data shapes for a method-style API call. CTEHelpers holds a method name and an untyped
 * parameters object. CTEApiOutput holds the reply's method and error fields plus a CTESession,
 * which carries a session id and collections of item counts stored as doubles.
 */
using System;
using System.Collections.Generic;

namespace BRIRENEX.Mobile.Models
{
    public class CTEHelpers
    {
        public string method { get; set; }
        public object parameters { get; set; }
    }

    public class CTEApiOutput
    {
        public string method { get; set; }
        public CTESession result { get; set; }
        public string err { get; set; }
        public string error_code { get; set; }
    }
    public class CTESession
    {
        public String session_id { get; set; }
        public List<CTECollection> collections { get; set; }
    }

    public class CTECollection
    {
        public double nitems { get; set; }
        public double nitems_nowork { get; set; }
        public double nitems_worked { get; set; }
    }
}
