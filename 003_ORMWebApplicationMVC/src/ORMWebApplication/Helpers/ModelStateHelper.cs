/*
 * Copies each key of a validation-error Hashtable into ModelState as an error with an empty
 * message. Values are ignored, and every key must be a string.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Mvc;

namespace ORMWebApplication.Helpers
{
    public class ModelStateHelper
    {
        public static void UpdateModelState(ModelStateDictionary modelState, Hashtable validationErrors)
        {
            foreach (String key in validationErrors.Keys)
            {
                modelState.AddModelError(key, "");
            }

        }
    }
}
