# Placeholder for the panels' firmware image (not in the repository); the stand-in panel reads the version line.
version=2.4.0
