/*
 * Maps channel names to multicast delegates. Subscribe adds a listener and Unsubscribe removes
 * one, and Publish calls the channel's listeners at once, in the order they subscribed. A listener
 * subscribed twice is called twice, and one Unsubscribe removes only one copy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Message {
	public object sender;
	public string message;
	
	public Message(object sender, string message){
		this.sender = sender;
		this.message = message;
	}
}

/// <summary>
/// Passes messages to whoever listens on their channel.
/// </summary>
public class Messenger : MonoBehaviour {
	public static Messenger instance;
	
	private Dictionary<string, Action<Message>> _channels = new Dictionary<string, Action<Message>>();
	
	void Awake(){
		instance = this;
	}
	
	public void Subscribe(string channel, Action<Message> listener){
		Action<Message> listeners;
		_channels.TryGetValue(channel, out listeners);
		_channels[channel] = listeners + listener;
	}
	
	public void Unsubscribe(string channel, Action<Message> listener){
		Action<Message> listeners;
		if(_channels.TryGetValue(channel, out listeners))
			_channels[channel] = listeners - listener;
	}
	
	public void Publish(string channel, Message message){
		Action<Message> listeners;
		// Removing the last listener leaves a null delegate, hence the null check.
		if(_channels.TryGetValue(channel, out listeners) && listeners != null)
			listeners(message);
	}
}
