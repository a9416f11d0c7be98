/*
 * Rewrites the exception in an upload failure's arguments into a user-facing message by walking a
 * table of exact-text and regular-expression entries in order. Uploader calls Convert just before
 * dispatching its failure event, so handlers receive the rewritten exception.
 */
namespace SELVEVIK.Controllers.Network.Http.Upload
{
	using System;
	using System.Collections.Generic;
	using System.Text.RegularExpressions;
	
    public class UploaderExceptionMessageConverter
    {
    	public List<UploaderExceptionMessageTranslationEntry> Table { get; set; }
    	
    	public UploaderExceptionMessageConverter()
    	{
    		this.Table = new List<UploaderExceptionMessageTranslationEntry>{ 
				new UploaderExceptionMessageTranslationEntry { 
    				IsRegularExpression = false,
    				In = "Login incorrect.", 
    				Out = "Password incorrect." },
    			
    			new UploaderExceptionMessageTranslationEntry {
    				IsRegularExpression = false,
    				In = "Login authentication failed", 
    				Out = "Password incorrect." },
    			
    			new UploaderExceptionMessageTranslationEntry { 
    				IsRegularExpression = true,
    				In = @"No connection could be made because the target machine actively refused it (?<ip>(\.|\d)+).*",
    				Out = "Panel on IP ${ip} could not be reached." },
    			
    			new UploaderExceptionMessageTranslationEntry { 
    				IsRegularExpression = true,
    				In = @".*host has failed to respond (?<ip>(\.|\d)+).*",
    				Out = "Panel on IP ${ip} could not be reached." },
    			
    			new UploaderExceptionMessageTranslationEntry { 
    				IsRegularExpression = true,
    				In = @"Unable to write data to the transport connection.*",
    				Out = "Data could not be sent to the panel due to network issues. Please check your network  or router settings." }};
    	}
    	
    	public void Convert(FailedEventArgs args)
    	{
    		// Order matters here: an exact match stops the walk, but regex entries never stop it,
    		// so every regex entry runs on the message left by the ones before it.
    		foreach(var entry in this.Table)
    		{
    			if(entry.IsRegularExpression) 
    			{
    				try
    				{
    					// Errors from building or applying a pattern are swallowed, so the
    					// remaining entries still run.
    					ConvertWithRegEx(args, entry);  				
    				}
    				catch
    				{
    				}
    				
    				continue;
    			}
    			
    			if(entry.In == args.Exception.Message)
    			{
    				args.Exception = new Exception(entry.Out);
    				break;
    			}
    		}
    	}
    	
    	private static void ConvertWithRegEx(FailedEventArgs args, UploaderExceptionMessageTranslationEntry entry)
    	{
    		// The anchors with Multiline make each matching line be replaced whole by Out, so
    		// trailing text such as a port after the captured dotted digits is dropped, while Out
    		// can reuse named groups like ${ip}.
    		var inString = @"^.*?" + entry.In + @".*?$";
    		
    		var regex = new Regex(
    			inString,
    			RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);
    		
    		var convertedMessage = regex.Replace(args.Exception.Message, entry.Out);
    		// A new plain Exception replaces the old one even when nothing matched, keeping only
    		// the message text.
    		args.Exception = new Exception(convertedMessage);
    	}
    }

    public class UploaderExceptionMessageTranslationEntry
    {
    	public string In { get; set; }
    	
    	public string Out { get; set; }
    	
    	public bool IsRegularExpression {get; set; } 
    }
}
