/*
 * Text service that looks up strings by XPath, given either as a compiled XPathExpression or as a
 * plain string, and returns them raw or parsed. Each form also has an overload taking a
 * CultureInfo, and silentMode is passed on every call.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using FenreTix.Classes.Services;

namespace FenreTix.Classes.Text {
    [ComVisible(true)]
    public interface MITEBEX_ITextManager : MITEBEX_IService {
		String getText_Raw(XPathExpression xpe, Boolean silentMode);
		String getText_Raw(String xpe, Boolean silentMode);
        String getText_Parsed(XPathExpression xpe, Boolean silentMode);
        String getText_Parsed(String xpe, Boolean silentMode);

		String getText_Raw(XPathExpression xpe, Boolean silentMode, CultureInfo ci);
		String getText_Raw(String xpe, Boolean silentMode, CultureInfo ci);
        String getText_Parsed(XPathExpression xpe, Boolean silentMode, CultureInfo ci);
        String getText_Parsed(String xpe, Boolean silentMode, CultureInfo ci);
	}
}
